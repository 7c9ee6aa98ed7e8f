/*
 * Maps a DataObjectType to its tree icon from a fixed table of five bitmaps built once when the
 * type loads. GetImage is the shared lookup, also called from
 * DataTableContentTypeToImageConverter, and it returns null for types outside the table. Convert
 * turns that null, or a value that is not a DataObjectType, into UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Prirebex.Model;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class TableTypeImageConverter : MarkupExtension, IValueConverter
    {
        private static readonly TableTypeImageConverter Instance;

        private static readonly Dictionary<DataObjectType, BitmapImage> images = new Dictionary<DataObjectType, BitmapImage>()
        {
            { DataObjectType.Triangle, ConverterUtils.Create("/Images/triangle_forTree_16.png") },
            { DataObjectType.Assumption, ConverterUtils.Create("/Images/method_forTree_16.png") },
            { DataObjectType.Exhibit, ConverterUtils.Create("/Images/exhibit_forTree_16.png") },
            { DataObjectType.Report, ConverterUtils.Create("/Images/report_forTree_16.png") },
            { DataObjectType.Scalar, ConverterUtils.Create("/Images/scalar_16.png") }
        };

        static TableTypeImageConverter()
        {
            Instance = new TableTypeImageConverter();
        }

        #region Public Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        public static BitmapImage GetImage(DataObjectType objType)
        {    
            // TryGetValue leaves image null when the type is missing, for example any
            // DataObjectType besides Triangle, Assumption, Exhibit, Report and Scalar.
            images.TryGetValue(objType, out BitmapImage image);

            return image;
        }

        #endregion
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dataObjType = value as DataObjectType?;
            if (!dataObjType.HasValue) return DependencyProperty.UnsetValue;

            // The cast to object lets ?? combine a BitmapImage with the UnsetValue sentinel.
            return TableTypeImageConverter.GetImage(dataObjType.Value) ?? (object)DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so bindings must be one-way.
            throw new NotImplementedException();
        }

        #endregion
    }
}
