using System.Windows;
using CommonServiceLocator;
using LicenseManager;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    /// <summary>
    /// The licence gate of the program's start. The licence manager's stored certificate counts
    /// when it is valid; otherwise the authentication dialog (the "InputDialog" export) asks for an
    /// e-mail address (sent to the licence server) or a certificate file, which the licence manager
    /// refuses with a LicenseException the dialog shows. The certificate obtained
    /// sets the licensed features of the project controller's licence service.
    /// </summary>
    public static class AuthenticateAction
    {
        /// <summary>
        /// False when no valid certificate was obtained (the dialog was cancelled).
        /// </summary>
        public static bool Authenticate()
        {
            var certificate = App.LicenseManager.GetCertificate(ShowDialog, false);
            if (certificate == null)
                return false;

            ServiceLocator.Current.GetInstance<ProjectController>().LicenseService.UpdateCertificate(certificate);
            return true;
        }

        private static IAriusCertificate ShowDialog(ILicenseManager licenseManager, IAriusCertificate stored)
        {
            var dialog = (InputDialog)ServiceLocator.Current.GetInstance<Window>("InputDialog");
            dialog.LicenseManager = licenseManager;
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                dialog.Owner = Application.Current.MainWindow;
            return dialog.ShowDialog() == true ? dialog.Certificate : null;
        }
    }
}
