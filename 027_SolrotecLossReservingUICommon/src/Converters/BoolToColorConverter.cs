/*
 * One-way WPF converter that maps a boolean to one of two prebuilt solid brushes. The brushes are
 * black for true and gray for false unless TrueColor or FalseColor is reassigned.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Common.Converters
{
    public class BoolToColorConverter : IValueConverter
    {
        private Color _trueColor;
        private Color _falseColor;
        private SolidColorBrush _trueColorBrush;
        private SolidColorBrush _falseColorBrush;

        public BoolToColorConverter()
        {
            this.TrueColor = Colors.Black;
            this.FalseColor = Colors.Gray;
        }

        public Color TrueColor
        {
            get {return _trueColor;}
            // Each color setter rebuilds its brush at once, so Convert only picks a cached brush
            // and never allocates one.
            set
            {
                _trueColor = value;
                _trueColorBrush = new SolidColorBrush(_trueColor);
            }
        }

        public Color FalseColor
        {
            get { return _falseColor; }
            set
            {
                _falseColor = value;
                _falseColorBrush = new SolidColorBrush(_falseColor);
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws, and a value that is not a boxed bool throws
            // InvalidCastException from the unboxing cast.
            if (value == null)
                throw new ArgumentNullException("value");

            return ((bool)value) ? _trueColorBrush : _falseColorBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
