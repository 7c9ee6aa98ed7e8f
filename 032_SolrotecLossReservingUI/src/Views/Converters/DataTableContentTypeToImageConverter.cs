/*
 * Picks the 16-pixel tree icon for a navigation list item. Items tagged with a navigation element
 * use the item's icon path for triangles and the table-type image lookup for other types. Items
 * tagged with a Node get one of a few fixed icons chosen by keywords in the title, falling back to
 * the item's icon path and then to the report icon. The chosen path becomes a pack URI inside the
 * Views assembly, and ProvideValue hands out one shared static instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Solrotec.LossReserving.UI.Common;


namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class DataTableContentTypeToImageConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = value as Solrotec.LossReserving.UI.ViewModel.Navigation.ListItemVM;
            if (item == null)
                return DependencyProperty.UnsetValue;

            string strIconDataContent = String.Empty;

            // if the object is a navigation element use the table type converter to get the appropriate image
            if (item.Tag is Belnevan.Client.Common.INavigationElement)
            {
                if(item.DataObjectType == Prirebex.Model.DataObjectType.Triangle)
                    return Views.Converters.ConverterUtils.CreateFromIconPath(item.IconPath);

                // GetImage returns null for types it has no image for, which becomes UnsetValue so
                // the binding uses its fallback value.
                return TableTypeImageConverter.GetImage(item.DataObjectType) ?? (object) DependencyProperty.UnsetValue;
            }

            // otherwise we base it upon the title and/or common title of the object
            var inNode = item.Tag as Node;

            if (inNode != null)
            {
                var strTitle = inNode.Title;
                // The keyword groups below are tested in order and the first match wins: a title
                // "Model Weights" contains "Weights" and gets the triangle icon, never the
                // model-options one. Only the model-options group also looks at BreadCrumbTitle.
                var strCommonTitle = inNode.BreadCrumbTitle;

                // Making chart nodes stand out with a distinct icon
                if (strTitle.Contains("Graph") || strTitle.Contains("Residual Relativities") ||
                    strTitle.Contains("Normality") || strTitle.Contains("Plot"))
                    strIconDataContent = @"/Images/graph_forTree_16.png";
                else if (strTitle.Contains("Age-To-Age Factors") || strTitle.Contains("Residuals") ||
                         strTitle.Contains("Outliers") || strTitle.Contains("Fitted Incrementals") ||
                         strTitle.Contains("Actual vs Expected") || strTitle.Contains("Weights"))
                    strIconDataContent = @"/Images/triangle_forTree_16.png";
                else if (strCommonTitle.Contains("Model Options") || strTitle.Contains("Tail Factor") ||
                         strTitle.Contains("Heteroscedasticity") || strTitle.Contains("Model Weights") ||
                         strTitle.Contains("User Selected") || strTitle.Contains("GLM Assumptions") ||   strTitle.Contains("GLM Tail Parameterization"))
                    strIconDataContent = @"/Images/model_options_forTree_16.png";
                else
                    strIconDataContent = item.IconPath;

                // if no value was set above we'll leave this as the default                    
                if (string.IsNullOrWhiteSpace(strIconDataContent))
                    strIconDataContent = @"/Images/report_forTree_16.png";
            }

            // The path is empty here only when the tag is neither a navigation element nor a Node,
            // so such items get null rather than UnsetValue.
            if (string.IsNullOrEmpty(strIconDataContent))
                return null;

            // validation done .... now create a bitmapimage and return
            var bmi = new BitmapImage();
            bmi.BeginInit();
            var strURI = "pack://application:,,,/Solrotec.LossReserving.UI.Views;component" + strIconDataContent;

            bmi.UriSource = new Uri(strURI);
            bmi.EndInit();
            return bmi;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region Private Members

        static DataTableContentTypeToImageConverter instance = new DataTableContentTypeToImageConverter();

        #endregion

        #region Public Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return instance;
        }

        #endregion
    }
}
