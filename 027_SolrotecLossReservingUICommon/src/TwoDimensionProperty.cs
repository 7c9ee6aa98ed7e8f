/*
 * Exposes a two-dimensional array property of the source as a grid, with the first dimension as
 * rows and the second as columns. The array is read once and cached until the source reports a
 * change to the property. Writes convert the value, store it into the cached array in place, and
 * then raise CellChanged and call the source's UpdateSource, without any property setter.
 */
namespace Solrotec.LossReserving.UI.Common
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    public class TwoDimensionProperty<T> : AbstractDataSource<T>, IGridDataSource<T>
    {
        T[,] cachedValue;
        readonly MethodInfo getter;

        public TwoDimensionProperty(INotifyPropertyChanged source, PropertyInfo prop)
            : base(source)
        {
            // The element type must be T or derive from it.
            if (!typeof(T).IsAssignableFrom(prop.PropertyType.GetElementType()))
                throw new ArgumentException("Wrong property type", "prop");
            getter = prop.GetGetMethod();
            SetupSourceUpdates();
            PropertyChangedEventManager.AddHandler(source, OnSourcePropertyChanged, prop.Name);
        }

        T[,] GetSource()
        {
            if (cachedValue != null)
                return cachedValue;
            return cachedValue = (T[,])getter.Invoke(source, null);
        }

        protected override void InvalidateCache()
        {
            cachedValue = null;
        }

        public override int Height
        {
            get
            {
                var data = GetSource();
                // A null array gives a 0×0 grid.
                return data == null ? 0 : data.GetLength(0);
            }
        }

        public override int Width
        {
            get
            {
                var data = GetSource();
                return data == null ? 0 : data.GetLength(1);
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
                var data = GetSource();
                // Indices are not checked here: the array itself throws IndexOutOfRangeException
                // outside its bounds, and a null array reads as default(T).
                return data == null ? default(T) : data[row, column];
            }
            set
            {
                var data = GetSource();
                // With no array, the write is dropped silently and no change is raised.
                if (data == null)
                    return;
                data[row, column] = value;
                NotifyCellChanged(row, column);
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
