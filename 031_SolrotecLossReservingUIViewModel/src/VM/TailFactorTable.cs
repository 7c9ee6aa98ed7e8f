/*
 * Presents an observable list of tail factor rows as a six-column grid of age, actual, modified,
 * exclude, incremental fitted and cumulative fitted factors. The constructor copies the rows into
 * an object array and rebuilds that array whenever the collection changes. Each rebuild also
 * recomputes a padded range from every row's Value, exposed as MaxValue and MinValue. Editable
 * cells wrap the row itself, so grid edits write straight back to it. Per-column format strings
 * are supplied to the grid's "Data" part through FormatData.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class TailFactorTable : IViewModel, INotifyPropertyChanged, IFormatStringProvider, ISupportDynamicFormatting
    {
        /// <summary>
        /// The embedded newlines split each header over several lines. The order must match the
        /// column indices used in PopulateArray.
        /// </summary>
        private static string[] columns = new string[] { "Age\n(X)", "Actual\n(Y)", "Modified", "Exclude", "Incremental\nFitted\nFactors", "Cumulative\nFitted\nFactors" };
        /// <summary>
        /// Holds one standard numeric format per column and is indexed by column in
        /// GetCellFormatString, so it must stay the same length as columns.
        /// </summary>
        private static string[] columnFormatStrings = new string[] { "N", "N", "N", "N", "N", "N" };
        private readonly ObservableCollection<TailFactorRow> _data;
        /// <summary>
        /// Holds a snapshot that is replaced as a whole. Changes to a row's properties show up here
        /// only after a collection change or an explicit UpdateDataArray call.
        /// </summary>
        private object[,] _dataArray;
        private double _maxValue;
        private double _minValue;

        public TailFactorTable(ObservableCollection<TailFactorRow> data)
        {
            _data = data;
            _dataArray = PopulateArray();
            // This is subscribed after the first build. Only add, remove, replace, move or reset
            // of the collection trigger a rebuild, not edits inside a row.
            _data.CollectionChanged += DataChanged;
        }

        private void DataChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDataArray();
        }        

        /// <summary>
        /// Other code in the assembly can call this to force a rebuild after row values change in
        /// place.
        /// </summary>
        internal void UpdateDataArray()
        {
            _dataArray = PopulateArray();
            // An empty property name tells bindings that every property may have changed, so Data,
            // MaxValue and MinValue all refresh.
            OnPropertyChanged(string.Empty);
        }

        private object[,] PopulateArray()
        {
            // Starting at opposite extremes lets the first non-NaN value set both bounds.
            double max = double.MinValue;
            double min = double.MaxValue;

            object[,] dataArray = new object[_data.Count, 6];
            for (int i = 0; i < _data.Count; i++)
            {
                TailFactorRow r = _data[i];

                dataArray[i, 0] = r.Age; 
                dataArray[i, 1] = r.Original; 
                // Read-only rows show the raw Override number. Other rows get an InputCell, so
                // grid edits write to Override.
                dataArray[i, 2] = r.IsReadOnly ? r.Override : new InputCell(r);
                dataArray[i, 3] = new BooleanCell(r);
                dataArray[i, 4] = r.Interpolated; 
                dataArray[i, 5] = r.InterpolatedCumulative;

                // The range comes from Value, not from any displayed column. NaN values are
                // skipped.
                double value = r.Value;
                if (!double.IsNaN(value))
                {
                    if (max < value)
                    {
                        max = value;
                    }
                    if (min > value)
                    {
                        min = value;
                    }
                }
            }

            // This handles no rows, all-NaN values or a single distinct value. For example, if
            // every value is 1.2, max equals min and the range falls back to 0 to 2.
            if (max <= min)
            {
                max = 2.0;
                min = 0.0;
            }
            else
            {
                // Adds 5% padding on each side. For example, min 1.0 and max 1.4 give a delta of
                // 0.02 and a range of 0.98 to 1.42.
                double delta = (max - min) * 0.05;
                max += delta;
                min -= delta;
            }

            // These are set as a side effect of building, so the range always matches the array
            // just returned.
            _maxValue = max;
            _minValue = min;

            return dataArray;
        }

        public string[] ColumnHeaders
        {
            get { return columns; }
        }

        public object[,] Data
        {
            get { return _dataArray; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void NotifyViewClosed()
        {
            // This only adjusts the counter raised by NotifyViewOpened and sends no change
            // notification.
            ViewCount--;
        }

        public void NotifyViewOpened()
        {
            ViewCount++;
        }

        public bool IsLocked { get; private set; }

        public int ViewCount { get; private set; }

        public int Count
        {
            get { return _data.Count; }
        }

        public double MaxValue
        {
            get { return _maxValue; }
        }

        public double MinValue
        {
            get { return _minValue; }
        }

        private class InputCell : IInputCell, IFormattable
        {
            private readonly TailFactorRow _row;

            public InputCell(TailFactorRow row)
            {
                _row = row;
            }

            public string ToString(string format, IFormatProvider formatProvider)
            {
                // A cell with no override renders as an empty string; otherwise it uses the grid's
                // format and provider.
                if (!HasValue || double.IsNaN(Value))
                {
                    return string.Empty;
                }
                return Value.ToString(format, formatProvider);
            }

            public double Value
            {
                get { return _row.Override; }
            }

            public bool HasValue
            {
                // NaN marks "no value", and ClearValue writes exactly that marker.
                get { return !double.IsNaN(_row.Override); }
            }

            public void SetValue(double value)
            {
                _row.Override = value;
            }

            public void ClearValue()
            {
                _row.Override = double.NaN;
            }
        }

        private class BooleanCell : IBooleanCell
        {
            private readonly TailFactorRow _row;

            public BooleanCell(TailFactorRow row)
            {
                _row = row;
            }

            public bool Value
            {
                get { return _row.IsExcluded; }
                // Writes go directly to the row's IsExcluded flag.
                set { _row.IsExcluded = value; }
            }

            public bool IsReadOnly
            {
                get { return _row.IsReadOnly; }
            }
        }

        public void SetWindowHandle(IntPtr hwnd)
        {
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public event EventHandler Disposed;

        public void Dispose() 
        {
        }

        public string GetCellFormatString(int column, int row)
        {
            // The row argument is ignored, so the format depends only on the column. A column
            // outside 0 to 5 throws IndexOutOfRangeException.
            return columnFormatStrings[column];
        }

        public bool GetHasRedForeground(int column, int row)
        {
            return false;
        }

        public TextDecorationCollection GetTextDecoration(int column, int row)
        {
            return null;
        }

        public bool UseCellFormatString
        {
            get { return true; }
        }

        public void FormatData(MappedGridDataSource dataTable)
        {
            // A null source is ignored.
            if (dataTable == null)
            {
                return;
            }
            foreach (TablePart part in dataTable.Parts)
            {
                // Only parts named "Data" get this object as their format provider, with red
                // foreground turned off.
                if ("Data".Equals(part.Name))
                {
                    part.FormatProvider = this;
                    part.HasRedForeground = false;
                }
            }
        }
    }
}
