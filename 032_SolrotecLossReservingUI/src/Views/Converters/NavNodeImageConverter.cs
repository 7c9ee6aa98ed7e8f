/*
 * Maps navigation tree nodes to one of four icons by node type. The static constructor creates the
 * single instance that ProvideValue returns. It also loads each bitmap once from the UI assembly's
 * resources and freezes it, so the same objects serve every binding. Node types that match no
 * check give UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class NavNodeImageConverter : MarkupExtension, IValueConverter
    {
        private static NavNodeImageConverter Instance;

        private static readonly BitmapImage expandedFolderImage;
        private static readonly BitmapImage systemCollectionImage;
        private static readonly BitmapImage userCollectionImage;
        private static readonly BitmapImage dataArrayImage;

        static NavNodeImageConverter()
        {
            Instance = new NavNodeImageConverter();

            expandedFolderImage = new BitmapImage(new Uri("pack://application:,,,/Solrotec.LossReserving.UI;component/assets/Collections/Folder_Expanded.png", UriKind.RelativeOrAbsolute));
            // Frozen bitmaps cannot be changed and may be read from threads other than the one
            // that created them.
            expandedFolderImage.Freeze();

            systemCollectionImage = new BitmapImage(new Uri("pack://application:,,,/Solrotec.LossReserving.UI;component/assets/Collections/collection_userdefined_16.png", UriKind.RelativeOrAbsolute));
            systemCollectionImage.Freeze();

            userCollectionImage = new BitmapImage(new Uri("pack://application:,,,/Solrotec.LossReserving.UI;component/assets/Collections/Collection.png", UriKind.RelativeOrAbsolute));
            userCollectionImage.Freeze();

            dataArrayImage = new BitmapImage(new Uri("pack://application:,,,/Solrotec.LossReserving.UI;component/assets/Collections/Triangle16.png", UriKind.RelativeOrAbsolute));
            dataArrayImage.Freeze();
        }
        #region Public Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #endregion
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dataItem = value as NavNodeElement;
            if (dataItem == null)
                return DependencyProperty.UnsetValue;

            // Tree and group nodes share the expanded-folder icon; the converter does not see any
            // expansion state.
            if (dataItem.NodeType == NavNodeElement.ItemType.ElementTree || dataItem.NodeType == NavNodeElement.ItemType.ElementGroup)
                return expandedFolderImage;

            // The checks run in order, so this test sees every UserCollection node first. Those
            // whose IsSystemCollectionNode is false get the systemCollectionImage field, and the
            // rest fall through to the next check and get userCollectionImage.
            if (dataItem.NodeType == NavNodeElement.ItemType.UserCollection && dataItem.IsSystemCollectionNode == false)
                return systemCollectionImage;

            if (dataItem.NodeType == NavNodeElement.ItemType.UserCollection)
                return userCollectionImage;

            if (dataItem.NodeType == NavNodeElement.ItemType.ElementArray)
                return dataArrayImage;

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Only one-way bindings are supported, because converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
