using System.ComponentModel;
using Solrotec.LossReserving.UI.Common;
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
    // Defined as an attached property so that the license context can be set
    // per element in XAML.
    public static class LicenseManager
    {
        /// <summary>
        /// A null default means no license context is set on the element until XAML or code assigns
        /// one.
        /// </summary>
        public static readonly DependencyProperty LicenseContextProperty =
            DependencyProperty.RegisterAttached("LicenseContext", typeof(string), typeof(LicenseManager), new PropertyMetadata(null));

        public static string GetLicenseContext(DependencyObject target)
        {
            return (string)target.GetValue(LicenseContextProperty);
        }

        public static void SetLicenseContext(DependencyObject target, string licenseContext)
        {
            target.SetValue(LicenseContextProperty, licenseContext);
        }
    }
}
