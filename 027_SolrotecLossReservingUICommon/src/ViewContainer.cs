/*
 * Attached properties for views: a Title string that defaults to empty, and an inherited
 * RegionManager that is passed on to view models.
 */
using System.Windows;

using Prism.Regions;

namespace Solrotec.LossReserving.UI.Common
{
    public static class ViewContainer
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(ViewContainer), new PropertyMetadata(string.Empty));

        public static void SetTitle(DependencyObject o, string value)
        {
            o.SetValue(TitleProperty, value);
        }
        public static string GetTitle(DependencyObject o)
        {
            return (string)o.GetValue(TitleProperty);
        }

        /// <summary>
        /// Inherits lets a manager set on a container reach every descendant element without being
        /// set on each one.
        /// </summary>
        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(ViewContainer),
            new FrameworkPropertyMetadata(OnRegionManagerChanged) { Inherits = true });

        public static void SetRegionManager(DependencyObject o, IRegionManager value)
        {
            o.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject o)
        {
            return o.GetValue(RegionManagerProperty) as IRegionManager;
        }

        /// <summary>
        /// When the value changes on a FrameworkElement whose DataContext implements
        /// IRegionManagerAware, the new manager is assigned to that DataContext. A value that is
        /// not an IRegionManager is passed as null. A DataContext set after the change is not
        /// updated here, and other elements are ignored.
        /// </summary>
        private static void OnRegionManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element != null)
            {
                var managerAware = element.DataContext as IRegionManagerAware;

                if (managerAware != null)
                {
                    managerAware.RegionManager = e.NewValue as IRegionManager;
                }
            }
        }
    }

}
