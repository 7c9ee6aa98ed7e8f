/*
 * Base for grid data sources that show values of type T from a source object, plus a shared brush
 * cache, cell-change arguments and a double converter that accepts percentages. Subclasses supply
 * Height, Width and the indexer, and the base converts input, formats values and clears cells by
 * value type. A source property change drops any subclass cache and raises CellChanged for every
 * cell. A cell write raises CellChanged for that cell and then calls the source's UpdateSource
 * method, which SetupSourceUpdates finds.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Solrotec.LossReserving.UI.Common
{
    public static class BrushCache
    {
        /// <summary>
        /// Holds one brush per distinct color, frozen so it is read-only and can be shared across
        /// cells and threads. Entries are never removed.
        /// </summary>
        static System.Collections.Generic.Dictionary<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush> _brushes = new System.Collections.Generic.Dictionary<System.Windows.Media.Color, System.Windows.Media.SolidColorBrush>();
        public static System.Windows.Media.SolidColorBrush Get(System.Windows.Media.Color c)
        {
            lock (_brushes)
            {
                if (!_brushes.TryGetValue(c, out System.Windows.Media.SolidColorBrush b))
                {
                    b = new System.Windows.Media.SolidColorBrush(c);
                    b.Freeze();
                    _brushes[c] = b;
                }
                return b;
            }
        }
    }
    public class CellChangedEventArgs : EventArgs
    {
        public int Row { get; private set; }
        public int Column { get; private set; }

        public CellChangedEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }
    public class ExtendedDoubleConverter : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s)
            {
                s = s.Trim();
                // Example: " 12.5% " is trimmed to "12.5%", the percent sign is stripped, the base
                // parses 12.5, and the result is 0.125.
                if (s.EndsWith("%"))
                {
                    s = s.Trim('%');
                    object result = base.ConvertFrom(context, culture, s);
                    return result == null ? null : (object)(((double)result) / 100.0);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    public abstract class AbstractDataSource<T>
    {
        protected readonly INotifyPropertyChanged source;
        /// <summary>
        /// Picked once per closed T: double gets the percent-aware converter, and every other type
        /// gets the one TypeDescriptor returns.
        /// </summary>
        private static readonly TypeConverter converter;

        private MethodInfo updateSourceMethod;
        /// <summary>
        /// Set while the source's UpdateSource runs, so a cell write triggered from inside that
        /// call does not invoke it again.
        /// </summary>
        private bool updatingSource;

        static AbstractDataSource()
        {
            var type = typeof(T);
            converter = Type.GetTypeCode(type) == TypeCode.Double ? new ExtendedDoubleConverter() : TypeDescriptor.GetConverter(type);
        }

        protected AbstractDataSource(INotifyPropertyChanged source)
        {
            this.source = source;
        }

        protected void OnSourcePropertyChanged(object src, PropertyChangedEventArgs e)
        {
            // The cache is cleared first so that Width, Height and any handler reading cell values
            // see the source's new data.
            InvalidateCache();
            InvalidateAllCells();
        }

        protected virtual void InvalidateCache()
        {
        }

        protected void UpdateSource()
        {
            if (updatingSource)
                return;
            if (updateSourceMethod != null)
            {
                updatingSource = true;
                try
                {
                    updateSourceMethod.Invoke(source, null);
                }
                finally
                {
                    updatingSource = false;
                }
            }
        }
        protected void InvalidateAllCells()
        {
            // With no subscribers, Width and Height are not read; subclasses may compute them from
            // the source. A 3-row, 2-column source raises 6 events, column by column.
            if (CellChanged != null)
            {
                int cols = Width;
                int rows = Height;
                for (int c = 0; c < cols; c++)
                    for (int r = 0; r < rows; r++)
                        CellChanged.Invoke(this, new CellChangedEventArgs(r, c));
            }
        }

        public abstract int Height { get; }
        public abstract int Width { get; }

        protected void NotifyCellChanged(int row, int column)
        {
            RaiseCellChanged(row, column);
            UpdateSource();
        }

        public event EventHandler<CellChangedEventArgs> CellChanged;

        public void RaiseCellChanged(int row, int column)
        {
            CellChanged?.Invoke(this, new CellChangedEventArgs(row, column));
        }

        public virtual bool CanSetValue(int row, int column)
        {
            // Plain values are editable, but a cell typed Object is editable only when it holds an
            // IInputCell.
            return GetValueType(row, column) != TypeCode.Object || this[row, column] is IInputCell;
        }

        public virtual void Clear(int row, int column)
        {
            var typeCode = GetValueType(row, column);
            // An Object cell clears itself, a double becomes NaN (which GetFormattedValue shows as
            // empty), and other types get default(T) through the indexer.
            if (typeCode == TypeCode.Object)
            {
                if (this[row, column] is IInputCell cell)
                    cell.ClearValue();
            }
            else if (typeCode == TypeCode.Double)
                this[row, column] = double.NaN;
            else
                this[row, column] = default(T);
        }
        public abstract object this[int row, int column] { get; set; }
        public virtual string GetFormattedValue(int row, int column)
        {
            var value = this[row, column];
            if (value is double && double.IsNaN((double)value))
                return string.Empty;
            if (value is IFormattable f)
                return f.ToString(null, System.Globalization.CultureInfo.CurrentCulture);
            return value == null ? string.Empty : value.ToString();
        }

        public virtual bool IsExcluded(int row, int column)
        {
            return false;
        }

        public virtual bool IsReferenceSource(int row, int column)
        {
            return false;
        }

        protected T ConvertValue(object value)
        {
            // Values already of type T pass through. Others, such as text typed into a cell, go
            // through the converter, which uses the current culture.
            return value is T ? (T)value : (T)converter.ConvertFrom(value);
        }

        public virtual TypeCode GetValueType(int row, int column)
        {
            return Type.GetTypeCode(typeof(T));
        }

        protected void SetupSourceUpdates()
        {
            // Looks up a public method named UpdateSource on the source's runtime type;
            // UpdateSource later invokes it with no arguments.
            updateSourceMethod = source.GetType().GetMethod("UpdateSource");
        }
    }
}
