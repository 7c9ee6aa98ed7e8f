// Stand-in for Syncfusion's cell style (GridStyleInfo, GridFontInfo; Syncfusion.Grid.Wpf, not
// served): a cell's value and looks kept as plain data. A style falls back to its base style (the
// header or table style) for what it does not set, and a style handed out by the model writes
// what is set on it back into the model's stored cell.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public enum GridDropDownStyle
    {
        Editable,
        Exclusive,
        AutoComplete
    }

    /// <summary>A cell's font settings.</summary>
    public class GridFontInfo
    {
        public FontFamily FontFamily { get; set; }

        public double FontSize { get; set; } = 12;

        public FontWeight FontWeight { get; set; } = FontWeights.Normal;

        public FontStyle FontStyle { get; set; } = FontStyles.Normal;

        public TextDecorationCollection TextDecorations { get; set; }

        public bool HasTextDecorations
        {
            get { return TextDecorations != null && TextDecorations.Count > 0; }
        }

        public GridFontInfo Clone()
        {
            var clone = (GridFontInfo)MemberwiseClone();
            if (TextDecorations != null)
                clone.TextDecorations = TextDecorations.Clone();
            return clone;
        }
    }

    /// <summary>The error mark of a cell; the stand-in draws none, so it takes no room.</summary>
    public class GridErrorInfo
    {
        public Thickness AdjustErrorInfoMargin(Thickness margins, Size cellSize)
        {
            return margins;
        }
    }

    public class GridStyleInfo
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public GridStyleInfo()
        {
        }

        public GridStyleInfo(GridStyleInfo baseStyle)
        {
            BaseStyle = baseStyle;
        }

        /// <summary>Where a value not set here is read from.</summary>
        public GridStyleInfo BaseStyle { get; set; }

        /// <summary>The stored cell a value set here is written to as well (none while a
        /// QueryCellInfo handler fills the style).</summary>
        internal GridStyleInfo Store { get; set; }

        /// <summary>The model the style belongs to (for CellModel).</summary>
        internal GridModel Model { get; set; }

        /// <summary>The cell the style describes.</summary>
        public RowColumnIndex CellRowColumnIndex { get; internal set; }

        protected T Get<T>(string name, T defaultValue = default(T))
        {
            object value;
            if (_values.TryGetValue(name, out value))
                return (T)value;
            return BaseStyle != null ? BaseStyle.Get(name, defaultValue) : defaultValue;
        }

        protected void Set(string name, object value)
        {
            _values[name] = value;
            if (Store != null)
                Store.Set(name, value);
        }

        /// <summary>A sub-object (font, borders, margins) this style changes in place: copied from
        /// the base style the first time.</summary>
        private T Own<T>(string name, Func<T> create, Func<T, T> clone) where T : class
        {
            object value;
            if (_values.TryGetValue(name, out value))
                return (T)value;
            var inherited = BaseStyle != null ? BaseStyle.Get<T>(name) : null;
            var own = inherited != null ? clone(inherited) : create();
            Set(name, own);
            return own;
        }

        public bool HasValue(string name)
        {
            return _values.ContainsKey(name);
        }

        /// <summary>Copies every value set on another style onto this one.</summary>
        public void CopyFrom(GridStyleInfo other)
        {
            foreach (var pair in other._values)
                Set(pair.Key, pair.Value);
        }

        /// <summary>Drops every value set on this style.</summary>
        public void ResetAll()
        {
            _values.Clear();
            if (Store != null)
                Store.ResetAll();
        }

        public object CellValue
        {
            get { return Get<object>("CellValue"); }
            set { Set("CellValue", value); }
        }

        public object CellValue2
        {
            get { return Get<object>("CellValue2"); }
            set { Set("CellValue2", value); }
        }

        public Type CellValueType
        {
            get { return Get<Type>("CellValueType"); }
            set { Set("CellValueType", value); }
        }

        public string Format
        {
            get { return Get<string>("Format"); }
            set { Set("Format", value); }
        }

        /// <summary>The value as text (formatted with Format when it is formattable); setting it
        /// sets the value to the text.</summary>
        public string Text
        {
            get
            {
                var value = CellValue;
                if (value == null)
                    return string.Empty;
                var formattable = value as IFormattable;
                return formattable != null && !string.IsNullOrEmpty(Format)
                    ? formattable.ToString(Format, CultureInfo.CurrentCulture)
                    : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            set { CellValue = value; }
        }

        public string FormattedText
        {
            get { return Text; }
        }

        public string CellType
        {
            get { return Get("CellType", "TextBox"); }
            set { Set("CellType", value); }
        }

        /// <summary>The cell model registered under the cell type.</summary>
        public GridCellModelBase CellModel
        {
            get
            {
                GridCellModelBase model = null;
                if (Model != null)
                    Model.CellModels.TryGetValue(CellType, out model);
                return model;
            }
        }

        public object Tag
        {
            get { return Get<object>("Tag"); }
            set { Set("Tag", value); }
        }

        /// <summary>The choices of a drop-down cell as objects (a data grid column's style).</summary>
        public System.Collections.IEnumerable ItemsSource
        {
            get { return Get<System.Collections.IEnumerable>("ItemsSource"); }
            set { Set("ItemsSource", value); }
        }

        public StringCollection ChoiceList
        {
            get { return Get<StringCollection>("ChoiceList"); }
            set { Set("ChoiceList", value); }
        }

        public GridDropDownStyle DropDownStyle
        {
            get { return Get("DropDownStyle", GridDropDownStyle.Editable); }
            set { Set("DropDownStyle", value); }
        }

        public bool ReadOnly
        {
            get { return Get("ReadOnly", false); }
            set { Set("ReadOnly", value); }
        }

        public bool Enabled
        {
            get { return Get("Enabled", true); }
            set { Set("Enabled", value); }
        }

        public bool IsThreeState
        {
            get { return Get("IsThreeState", false); }
            set { Set("IsThreeState", value); }
        }

        public bool AcceptsReturn
        {
            get { return Get("AcceptsReturn", false); }
            set { Set("AcceptsReturn", value); }
        }

        public bool StaysOpenOnEdit
        {
            get { return Get("StaysOpenOnEdit", false); }
            set { Set("StaysOpenOnEdit", value); }
        }

        public Brush Background
        {
            get { return Get<Brush>("Background"); }
            set { Set("Background", value); }
        }

        public Brush Foreground
        {
            get { return Get<Brush>("Foreground", Brushes.Black); }
            set { Set("Foreground", value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return Get("HorizontalAlignment", HorizontalAlignment.Left); }
            set { Set("HorizontalAlignment", value); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return Get("VerticalAlignment", VerticalAlignment.Top); }
            set { Set("VerticalAlignment", value); }
        }

        public TextWrapping TextWrapping
        {
            get { return Get("TextWrapping", TextWrapping.NoWrap); }
            set { Set("TextWrapping", value); }
        }

        public TextTrimming TextTrimming
        {
            get { return Get("TextTrimming", TextTrimming.None); }
            set { Set("TextTrimming", value); }
        }

        public string CellItemTemplateKey
        {
            get { return Get<string>("CellItemTemplateKey"); }
            set { Set("CellItemTemplateKey", value); }
        }

        public string CellEditTemplateKey
        {
            get { return Get<string>("CellEditTemplateKey"); }
            set { Set("CellEditTemplateKey", value); }
        }

        public string Comment
        {
            get { return Get<string>("Comment"); }
            set { Set("Comment", value); }
        }

        public object ToolTip
        {
            get { return Get<object>("ToolTip"); }
            set { Set("ToolTip", value); }
        }

        public int ImageIndex
        {
            get { return Get("ImageIndex", -1); }
            set { Set("ImageIndex", value); }
        }

        public bool HasImageIndex
        {
            get { return ImageIndex >= 0; }
        }

        public GridErrorInfo ErrorInfo { get; } = new GridErrorInfo();

        public GridFontInfo Font
        {
            get { return Own("Font", () => new GridFontInfo(), f => f.Clone()); }
            set { Set("Font", value); }
        }

        public CellBordersInfo Borders
        {
            get { return Own("Borders", () => new CellBordersInfo(), b => b.Clone()); }
            set { Set("Borders", value); }
        }

        public CellMarginsInfo TextMargins
        {
            get { return Own("TextMargins", () => new CellMarginsInfo(), m => m.Clone()); }
            set { Set("TextMargins", value); }
        }

        /// <summary>The margins grown by an image's room; the stand-in draws no image.</summary>
        public Thickness AdjustImageWidthAndHeightToMargin(Thickness margins, Size cellSize)
        {
            return margins;
        }
    }

    /// <summary>The style a renderer draws a cell with.</summary>
    public class GridRenderStyleInfo : GridStyleInfo
    {
        public GridRenderStyleInfo()
        {
        }

        public GridRenderStyleInfo(GridStyleInfo baseStyle) : base(baseStyle)
        {
        }
    }
}
