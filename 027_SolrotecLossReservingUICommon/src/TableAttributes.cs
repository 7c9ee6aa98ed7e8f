/*
 * XAML-built descriptions of a table's parts. When parts or groups are added to a collection, each
 * part gets the collection's default background and, if one was set, its text alignment.
 * TableTemplate also indexes its parts by Name. Each part type chooses its default kind (header,
 * data or total row) from its name or value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Common
{
    public abstract class TablePartCollection
    {
        /// <summary>
        /// Only Add notifications are handled, so removing or replacing children does not undo or
        /// reapply defaults.
        /// </summary>
        public ObservableCollection<object> Children { get; private set; }
        public SolidColorBrush DefaultBackground { get; set; }

        /// <summary>
        /// Tells an explicit alignment apart from the enum default. Without it, an unset property
        /// would force Left onto every part.
        /// </summary>
        private bool _textAlignmentSet = false;
        private TextAlignment _textAlignment;
        public TextAlignment TextAlignment
        {
            get
            {
                return _textAlignment;
            }
            set
            {
                _textAlignment = value;
                _textAlignmentSet = true;
            }
        }
        public TablePartCollection()
        {
            Children = new ObservableCollection<object>();
            Children.CollectionChanged += Children_CollectionChanged;
        }

        private void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems)
                {
                    if (newItem is TablePart)
                    {
                        ProcessPart((TablePart)newItem);
                    }
                    else if (newItem is TableGroup)
                    {
                        foreach (var tablePart in ((TableGroup)newItem).Children)
                        {
                            ProcessPart((TablePart)tablePart);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The background fills only a missing one, but a set alignment overrides the part's own.
        /// For example, a TableColumn that starts Right becomes Center under a template set to
        /// Center.
        /// </summary>
        protected virtual void ProcessPart(TablePart part)
        {
            if (part.Background == null)
            {
                part.Background = DefaultBackground;
            }

            if (_textAlignmentSet)
            {
                part.TextAlignment = TextAlignment;
            }
        }
    }

    /// <summary>
    /// Child elements written in XAML go into Children.
    /// </summary>
    [ContentProperty("Children")]
    public class TableTemplate : TablePartCollection
    {
        public TableTemplate()
        {
            ReloadOnUpdate = false;
            Title = "Default title";
        }

        public string Title { get; set; }

        public bool ReloadOnUpdate { get; set; }

        /// <summary>
        /// Keyed by part Name. A duplicate name makes Add throw ArgumentException while the
        /// template is being built.
        /// </summary>
        private Dictionary<string, TablePart> _dict = new Dictionary<string, TablePart>();

        public TablePart this[string name]
        {
            // Throws KeyNotFoundException for an unknown name.
            get { return _dict[name]; }
        }

        protected override void ProcessPart(TablePart part)
        {
            base.ProcessPart(part);

            _dict.Add(part.Name, part);
        }

        public Style HeaderStyle { get; set; }
    }

    public class TableCell : TablePart
    {
        public TableCell()
        {
            TextAlignment = TextAlignment.Center;
        }

        public CellSpan Span { get; set; }

        /// <summary>
        /// The value test comes first: a cell whose value contains "Total" is a total row whatever
        /// its name. Otherwise matching on the name is case-sensitive, so "ColHdr" makes a header
        /// but "colhdr" makes data.
        /// </summary>
        protected override TablePartType GetDefaultPartType()
        {
            var val = Value as string;
            if (val != null && val.Contains("Total")) return TablePartType.TotalRow;

            if (Name.Contains("TopLeft") || Name.Contains("Header") || Name.Contains("Hdr") || Name.Contains("TPL"))
            {
                return TablePartType.Header;
            }
            return TablePartType.Data;
        }
    }

    public class TableRow : TablePart
    {
        public TableRow()
        {
            TextAlignment = TextAlignment.Center;
        }

        protected override TablePartType GetDefaultPartType()
        {
            if (Name.Contains("Header") || Name.Contains("Hdr"))
            {
                return TablePartType.Header;
            }
            return TablePartType.Data;
        }
    }

    public class TableColumn : TablePart
    {
        /// <summary>
        /// Columns start right-aligned with Transpose on.
        /// </summary>
        public TableColumn()
        {
            TextAlignment = TextAlignment.Right;
            Transpose = true;
        }

        public string Header { get; set; }

        protected override TablePartType GetDefaultPartType()
        {
            if (Name.Contains("Header") || Name.Contains("Hdr"))
            {
                return TablePartType.Header;
            }
            return TablePartType.Data;
        }
    }
    /// <summary>
    /// Always data; Mask and ColorMap are stored as given.
    /// </summary>
    public class TableMatrix : TablePart
    {
        public string Mask { get; set; }
        public string ColorMap { get; set; }

        public TableMatrix()
        {
            TextAlignment = TextAlignment.Right;
        }

        protected override TablePartType GetDefaultPartType()
        {
            return TablePartType.Data;
        }
    }

    /// <summary>
    /// Applies its own defaults to its parts and lets an enclosing collection reach them when the
    /// group is added.
    /// </summary>
    [ContentProperty("Children")]
    public class TableGroup : TablePartCollection
    {
        public TableGroup()
        {
        }
    }
}
