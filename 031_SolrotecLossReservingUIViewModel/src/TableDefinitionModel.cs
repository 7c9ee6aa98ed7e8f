using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Base of a user-defined table definition being edited: the id, long and abbreviated names
    /// shown in the editor, the id stored in the catalog (null until the table is created or
    /// loaded), and the per-field error messages the editor shows through IDataErrorInfo.
    /// </summary>
    public abstract class TableDefinitionModel : DependencyObject, IDataErrorInfo
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(int), typeof(TableDefinitionModel));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(TableDefinitionModel));
        public static readonly DependencyProperty ShortNameProperty = DependencyProperty.Register("ShortName", typeof(string), typeof(TableDefinitionModel));

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// The catalog id of the stored table; null while the definition is not yet created.
        /// </summary>
        protected int? _id;

        public int Id
        {
            get { return (int)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string ShortName
        {
            get { return (string)GetValue(ShortNameProperty); }
            set { SetValue(ShortNameProperty, value); }
        }

        public string Error { get; protected set; }

        /// <summary>
        /// The error recorded for a field, or null when it has none.
        /// </summary>
        public string this[string columnName]
        {
            get { return _errors.TryGetValue(columnName, out var error) ? error : null; }
            protected set { _errors[columnName] = value; }
        }

        protected void ClearErrors()
        {
            _errors.Clear();
        }

        /// <summary>
        /// Stores the definition and returns its catalog id, or 0 when nothing was stored.
        /// </summary>
        public abstract int CommitChanges();
    }
}
