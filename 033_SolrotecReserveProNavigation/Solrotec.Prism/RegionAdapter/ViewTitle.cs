using System.Windows;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.Prism.RegionAdapter
{
    /// <summary>
    /// The title a host shows for a region view: its ViewContainer.Title, else its ToString()
    /// (the test views return their titles there).
    /// </summary>
    internal static class ViewTitle
    {
        public static string Of(object view)
        {
            var title = view is DependencyObject element ? ViewContainer.GetTitle(element) : null;
            return string.IsNullOrEmpty(title) ? view.ToString() : title;
        }
    }
}
