/*
 * Adapts rows of a PropertyObjectArray for plotting. PointSet enumerates the rows of its
 * DataSource that have a real Y value, and PointSubSet picks rows by index instead. RowPoint wraps
 * one row with X and Y column indexes and reads numeric coordinates from it. It writes values back
 * to the row and turns the row's change events into its own property notifications so bindings
 * refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Each enumeration reads DataSource again, so it reflects the current data. Only YCol affects
    /// which rows are yielded; XCol and StateName are settings read by other code.
    /// </summary>
    public class PointSet : System.Windows.DependencyObject, IEnumerable<RowAdapter>
    {
        public static readonly System.Windows.DependencyProperty DataSourceProperty =
        System.Windows.DependencyProperty.Register("DataSource", typeof(object), typeof(PointSet), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public int XCol { get; set; }
        public int YCol { get; set; }
        public string StateName { get; set; }

        public IEnumerator<RowAdapter> GetEnumerator()
        {
            return InternalGetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return InternalGetEnumerator();
        }
        /// <summary>
        /// A DataSource that is null or not a PropertyObjectArray gives an empty sequence rather
        /// than an error.
        /// </summary>
        protected virtual IEnumerator<RowAdapter> InternalGetEnumerator()
        {
            PropertyObjectArray array = DataSource as PropertyObjectArray;

            if (array != null)
            {
                return GetValidRows(array).GetEnumerator();
            }
            return new List<RowAdapter>().GetEnumerator();
        }

        /// <summary>
        /// This lazy iterator skips rows whose Y cell is not a boxed double or is NaN. For Y cells
        /// 1.5, NaN and null, only the first row is yielded; infinity is kept.
        /// </summary>
        private IEnumerable<RowAdapter> GetValidRows(PropertyObjectArray poArray)
        {
            foreach (RowAdapter row in poArray.Rows)
            {
                object value = row[YCol, 0].Value;
                if (value is double && !double.IsNaN((double)value))
                {
                    yield return row;
                }
            }
        }
    }

    /// <summary>
    /// Selects rows by position rather than by Y value, so rows with missing Y values can still
    /// appear.
    /// </summary>
    public class PointSubSet : PointSet
    {
        public string Rows { get; set; }

        protected override IEnumerator<RowAdapter> InternalGetEnumerator()
        {
            if (DataSource != null)
            {
                RowAdapter[] allRows = ((PropertyObjectArray)DataSource).Row;

                // Rows holds zero-based indexes such as "0,2,5". With four rows this yields rows 0
                // and 2 and skips 5, because a count of 4 is not greater than 5. Listed order is
                // kept, and a repeated index yields its row again.
                string[] rows = Rows.Split(',');

                foreach (string subsetRow in rows)
                {
                    if (allRows != null && allRows.Count() > int.Parse(subsetRow))
                    {
                        yield return allRows[int.Parse(subsetRow)];
                    }
                }
            }
        }

    }

    public class RowPoint : global::Prism.Mvvm.BindableBase
    {
        private RowAdapter Row { get; set; }
        private int XCol { get; set; }
        private int YCol { get; set; }

        public RowPoint(int xCol, int yCol, RowAdapter row)
        {
            SetRow(row);
            XCol = xCol;
            YCol = yCol;
        }

        /// <summary>
        /// Unhooking the old row first stops a replaced row from still raising notifications on
        /// this point.
        /// </summary>
        private void SetRow(RowAdapter row)
        {
            if (Row != null)
            {
                Row.PropertyChanged -= OnRowPropertyChanged;
                Row.ArrayChanged -= OnRowArrayChanged;
            }
            Row = row;
            if (Row != null)
            {
                Row.PropertyChanged += OnRowPropertyChanged;
                Row.ArrayChanged += OnRowArrayChanged;
            }
        }

        /// <summary>
        /// An array change may alter either coordinate or the selection, so all three are
        /// re-announced without comparing values.
        /// </summary>
        private void OnRowArrayChanged(object sender, ArrayValueChangedEventArgs e)
        {
            OnPropertyChanged(() => X);
            OnPropertyChanged(() => Y);
            OnPropertyChanged(() => IsSelected);
        }

        private void OnRowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ("IsSelected".Equals(e.PropertyName))
            {
                OnPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Takes over the other point's columns and row, or detaches when given null. It then
        /// compares the new values with the X and Y last read through the getters and with the
        /// selection captured beforehand. Reading X and Y here also refreshes those cached values.
        /// </summary>
        public void Update(RowPoint newPoint)
        {
            var prevIsSelected = IsSelected;

            if (newPoint == null)
            {
                SetRow(null);
            }
            else
            {
                XCol = newPoint.XCol;
                YCol = newPoint.YCol;
                SetRow(newPoint.Row);
            }

            if (!DoubleUtils.AboutEqual(_prevX, X))
            {
                OnPropertyChanged(() => X);
            }

            if (!DoubleUtils.AboutEqual(_prevY, Y))
            {
                OnPropertyChanged(() => Y);
            }

            if (prevIsSelected != IsSelected)
            {
                OnPropertyChanged(() => IsSelected);
            }
        }

        private double _prevX;

        /// <summary>
        /// No row gives NaN, and a NaN or infinite double becomes 0. An int is widened, and a
        /// DateTime gives its year. Any other value, null included, gives 0.
        /// </summary>
        private double GetXValue()
        {
            if (Row == null)
            {
                return double.NaN;
            }

            object obj = Row.Column[XCol];

            if (obj is double)
            {
                double result = (double)obj;
                if (double.IsNaN(result) || double.IsInfinity(result))
                {
                    result = 0;
                }
                return result;
            }
            if (obj is int)
            {
                return (int)obj;
            }
            if (obj is System.DateTime)
            {
                return ((System.DateTime)obj).Year;
            }
            return 0;
        }

        public bool IsSelected
        {
            get
            {
                return Row != null ? Row.IsSelected : false;
            }
            set
            {
                if (Row != null)
                {
                    Row.IsSelected = value;
                }
            }
        }

        /// <summary>
        /// The getter refreshes the cache that Update compares against. The setter does nothing
        /// when no row is attached.
        /// </summary>
        public double X
        {
            get
            {
                _prevX = GetXValue();
                return _prevX;
            }
            set
            {
                if (Row != null)
                {
                    Row.Column[XCol] = value;
                }
            }
        }

        private double _prevY;

        public double Y
        {
            get
            {
                _prevY = GetYValue();

                return _prevY;
            }
            set
            {
                if (Row != null)
                {
                    Row.Column[YCol] = value;
                }
            }
        }
        /// <summary>
        /// No row gives NaN, and a null cell gives 0. Otherwise the cell is cast to double, and NaN
        /// or infinity becomes 0.
        /// </summary>
        private double GetYValue()
        {
            if (Row == null)
            {
                return double.NaN;
            }

            double result = 0;

            if (Row.Column[YCol] != null)
            {
                result = (double)Row.Column[YCol];
                if (double.IsNaN(result) || double.IsInfinity(result))
                {
                    result = 0;
                }
            }
            return result;
        }
    }
}
