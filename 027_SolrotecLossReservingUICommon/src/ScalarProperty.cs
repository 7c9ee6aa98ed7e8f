/*
 * Exposes a single property of the source object as a 1×1 grid of type T. Reads call the
 * property's public getter. Writes convert the value with the base converter, call the public
 * setter, and then raise CellChanged and call the source's UpdateSource. A weak PropertyChanged
 * subscription, filtered to this property, refreshes the cell when the source changes it.
 */
namespace Solrotec.LossReserving.UI.Common
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    public class ScalarProperty<T> : AbstractDataSource<T>, IGridDataSource
    {
        readonly MethodInfo getter;
        readonly MethodInfo setter;

        public ScalarProperty(INotifyPropertyChanged source, PropertyInfo prop)
            : base(source)
        {
            // The property's type must be T or derive from it.
            if (!typeof(T).IsAssignableFrom(prop.PropertyType))
                throw new ArgumentException("Wrong property type", "prop");
            getter = prop.GetGetMethod();
            setter = prop.GetSetMethod();
            SetupSourceUpdates();
            PropertyChangedEventManager.AddHandler(source, OnSourcePropertyChanged, prop.Name);
        }

        public override int Height
        {
            get { return 1; }
        }

        public override int Width
        {
            get { return 1; }
        }

        public override object this[int row, int column]
        {
            get
            {
                if (row != 0 || column != 0)
                    throw new IndexOutOfRangeException();
                return getter.Invoke(source, null);
            }
            set
            {
                if (row != 0 || column != 0)
                    throw new IndexOutOfRangeException();
                setter.Invoke(source, new object[] { ConvertValue(value) });
                NotifyCellChanged(0, 0);
            }
        }

        public override bool CanSetValue(int row, int column)
        {
            // A property without a public setter gives a null setter, which makes the cell
            // read-only.
            return setter != null;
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
