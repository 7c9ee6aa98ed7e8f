/*
 * A multi-value converter that also works as a XAML markup extension. It returns one formula image
 * based on the tail-factor curve type and a below-one flag. Both image sets are loaded once when
 * the type is initialized, and every markup use receives the same shared instance.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Solrotec.LossReserving.UI.Views.TFA
{
    public class TailFactorFormulaConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// ProvideValue returns this single instance, so all XAML uses share one converter.
        /// </summary>
        private static TailFactorFormulaConverter instance = new TailFactorFormulaConverter();

        private static Dictionary<TFACurveType, BitmapImage> images = new Dictionary<TFACurveType, BitmapImage>
                    {
                        { TFACurveType.Inverse, Create("/Assets/formula_invp.png") },
                        { TFACurveType.Exponential, Create("/Assets/formula_expo.png") },
                        { TFACurveType.Weibull, Create("/Assets/formula_weib.png") },
                    };

        /// <summary>
        /// Used in place of the first set when the second bound value is true.
        /// </summary>
        private static Dictionary<TFACurveType, BitmapImage> belowOneImages = new Dictionary<TFACurveType, BitmapImage>
                    {
                        { TFACurveType.Inverse, Create("/Assets/formula_invp_n.png") },
                        { TFACurveType.Exponential, Create("/Assets/formula_expo_n.png") },
                        { TFACurveType.Weibull, Create("/Assets/formula_weib_n.png") },
                    };

        static TailFactorFormulaConverter()
        {

        }

        private static BitmapImage Create(string url)
        {
            var image = new BitmapImage();
            image.BeginInit();
            // For example, "/Assets/formula_invp.png" becomes
            // "/Solrotec.LossReserving.UI.Views;component/Assets/formula_invp.png", so the file
            // must be a resource in that assembly.
            image.UriSource = new Uri(string.Format("/Solrotec.LossReserving.UI.Views;component{0}", url), UriKind.RelativeOrAbsolute);
            image.EndInit();
            return image;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return instance;
        }

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If the first value is not a TFACurveType, Binding.DoNothing leaves the target
            // unchanged.
            var curveType = value[0] as TFACurveType?;
            if (!curveType.HasValue)
                return Binding.DoNothing;
            // A missing, null or non-bool second value counts as false.
            var belowOne = value[1] as bool? ?? false;
            var dict = belowOne ? belowOneImages : images;
            BitmapImage image;
            // A curve type with no entry leaves image null, so the converter returns null.
            dict.TryGetValue(curveType.Value, out image);
            return image;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing for each target type means nothing is ever written back to the
            // sources.
            return targetTypes.Select(t => Binding.DoNothing).ToArray();
        }
    }
}
