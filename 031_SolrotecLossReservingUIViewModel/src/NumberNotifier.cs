using System.Globalization;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// One editable number of a table (e.g. a node of the GLM tail bend table) that tells its
    /// listeners when it changes, shown with the given .NET number format.
    /// </summary>
    public class NumberNotifier : BindableBase
    {
        private double _value;

        public NumberNotifier()
        {
        }

        public NumberNotifier(double value, string format)
        {
            _value = value;
            Format = format;
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public string Format { get; set; }

        public override string ToString()
        {
            return _value.ToString(Format, CultureInfo.CurrentCulture);
        }
    }
}
