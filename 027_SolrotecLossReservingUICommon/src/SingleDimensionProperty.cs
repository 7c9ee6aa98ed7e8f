/*
 * Exposes an array property of the source as one row whose width is the array length. The array is
 * fetched once and cached until the source reports a change to the property, which clears the
 * cache and refreshes every cell. Writes store the converted value into the cached array in place,
 * then raise CellChanged and call the source's UpdateSource; no property setter is called.
 */
namespace Solrotec.LossReserving.UI.Common
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    public class SingleDimensionProperty<T> : AbstractDataSource<T>, IGridDataSource<T>
    {
        T[] cachedValue;
        private readonly MethodInfo getter;

        public SingleDimensionProperty(INotifyPropertyChanged source, PropertyInfo prop)
            : base(source)
        {
            // A property that is not an array has no element type and fails this check.
            if (!typeof(T).IsAssignableFrom(prop.PropertyType.GetElementType()))
                throw new ArgumentException("Wrong property type", "prop");
            getter = prop.GetGetMethod();
            SetupSourceUpdates();
            PropertyChangedEventManager.AddHandler(source, OnSourcePropertyChanged, prop.Name);
        }

        private T[] GetData()
        {
            if (cachedValue != null)
                return cachedValue;
            return cachedValue = (T[])getter.Invoke(source, null);
        }

        protected override void InvalidateCache()
        {
            cachedValue = null;
        }

        public override int Height
        {
            get { return 1; }
        }

        public override int Width
        {
            get
            {
                var data = GetData();
                // A null array yields an empty row rather than an error.
                return data == null ? 0 : data.GetLength(0);
            }
        }

        public override object this[int row, int column]
        {
            get { return ((IGridDataSource<T>)this)[row, column]; }
            set { ((IGridDataSource<T>)this)[row, column] = ConvertValue(value); }
        }

        T IGridDataSource<T>.this[int row, int column]
        {
            get
            {
                if (row != 0)
                    throw new IndexOutOfRangeException();
                var data = GetData();
                // Column is not checked here; the array throws IndexOutOfRangeException past its
                // length.
                return data == null ? default(T) : data[column];
            }
            set
            {
                var data = GetData();
                // With no array, the write is dropped before the row check runs.
                if (data == null)
                    return;
                if (row != 0)
                    throw new IndexOutOfRangeException();
                data[column] = value;
                NotifyCellChanged(0, column);
            }
        }

        public void Unload()
        {
        }

        public bool HasValue(int row, int column)
        {
            return true;
        }
    }
}
