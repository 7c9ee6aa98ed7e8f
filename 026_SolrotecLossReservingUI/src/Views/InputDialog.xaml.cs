/*
 * A WPF window, exported through MEF as a new Window for each import, gets a licence certificate
 * either from an email address sent to a licence server or from a certificate file the user picks.
 * Setting ResponseText re-checks the input into IsValid. LicenseManager must be assigned before
 * any button is clicked, because the load and save paths call it without a null check. If a server
 * request fails with a communication error or a timeout, the user can save a request file instead,
 * and RequestOutstanding then copies the manager's flag. A valid certificate sets DialogResult
 * true and closes the window.
 */
using System.ComponentModel.Composition;
using System.Windows;
using LicenseManager;
using Microsoft.Win32;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("InputDialog", typeof(Window))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InputDialog
    {
        /// <summary>
        /// Defaults to false, so the dialog starts invalid until ResponseText is set; the public
        /// setter also allows outside writes.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(InputDialog), new PropertyMetadata(false));
        
        /// <summary>
        /// Registered read-only, so only this class can set it through the key, while bindings can
        /// still read RequestOutstanding.
        /// </summary>
        private static readonly DependencyPropertyKey RequestOutstandingProperty = DependencyProperty.RegisterReadOnly("RequestOutstanding", typeof(bool), typeof(InputDialog), new PropertyMetadata(false)); 

        /// <summary>
        /// Plain field behind a CLR property, so an assignment raises no change notification of its
        /// own; only IsValid changes.
        /// </summary>
        private string _responseText;

        [ImportingConstructor]
        public InputDialog()
        {
            InitializeComponent();
            // Each load attempt replaces Certificate, with null when that attempt fails.
            Certificate = null;
        }

        public string ResponseText
        {
            get { return _responseText; }
            set
            {
                _responseText = value;
                // Validation runs on every assignment, so IsValid follows the text at once.
                VerifyInput();
            }
        }

        private void VerifyInput()
        {
            // Only non-blank text containing "@" passes: "a@b" is valid, while "ab" or "   " is
            // not.
            var isValid = !string.IsNullOrWhiteSpace(_responseText)
                && _responseText.Contains("@");                
            SetValue(IsValidProperty, isValid);
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public bool RequestOutstanding
        {
            // GetValue needs the registered DependencyProperty, which is taken from the key.
            get { return (bool)GetValue(RequestOutstandingProperty.DependencyProperty); }
            private set { SetValue(RequestOutstandingProperty, value); }
        }

        public IAriusCertificate Certificate { get; private set; }

        private ILicenseManager _licenseManager;

        public ILicenseManager LicenseManager
        {
            get { return _licenseManager ; }
            set
            {
                _licenseManager  = value;
                // A null manager gives false instead of throwing.
                RequestOutstanding = _licenseManager?.RequestOutstanding ?? false;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so a modal caller gets false from ShowDialog.
        /// </summary>
        public void on_Cancelclick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void on_click(object sender, RoutedEventArgs e)
        {
            // On failure LoadCertificate shows its own message and returns null, so the dialog
            // stays open.
            Certificate = LoadCertificate(LicenseEvidence.FromEmail(ResponseText));
            // A certificate that loads but is not valid also keeps the dialog open, and
            // Certificate still holds it.
            if ((Certificate != null) && Certificate.IsValid())
            {
                DialogResult = true;
                Close();
            }
        }

        private IAriusCertificate LoadCertificate(LicenseEvidence evidence)
        {
            // Stays null whenever one of the exceptions below is caught.
            IAriusCertificate cert = null;
            try
            {
                // Evidence with a licence file is refused by the licence manager (LicenseException);
                // otherwise the server is asked.
                if (evidence.LicenseFile != null)
                {
                    cert = LicenseManager.LoadFile(evidence.LicenseFile);
                }
                else
                {
                    cert = LicenseManager.FetchFromServer(evidence);
                }
            }
            catch(LicenseException ex)
            {
                // Licence errors show their message and do not lead to the offline offer.
                MessageBox.Show(ex.Message,"Authentication",MessageBoxButton.OK);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Communication failures and timeouts both lead to the offline request offer.
                OfferOfflineAuth();
            }
            catch (System.TimeoutException)
            {
                OfferOfflineAuth();
            }
       
            return cert;
        }

        private void OfferOfflineAuth()
        {
            // Only Yes goes on to save a request; No returns to the dialog so the user can try
            // again while connected.
            if (MessageBox.Show("Cannot access Authentication Server.\n\r\n\r" +
                                "Select \"Yes\" to save machine information for manual authentication." +
                                "Once the file is created, please email the file to " + 
                                "support@vendor.example with the Subject \"Manual Authentication Needed\".\n" +
                                "A customer support person will contact you with further instructions.\n\r\n\r" +
                                "Select \"No\" to return to prior dialog to enter email address while connected to the internet.",
                                "Authentication",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                SaveRequestFile();
            }
        }

        private void SaveRequestFile()
        {
            // CheckFileExists false lets the user name a new file, and AddExtension adds ".arq"
            // when the user leaves it out.
            var diag = new SaveFileDialog { CheckFileExists = false, DefaultExt = ".arq", AddExtension = true, Filter = "Arius License Requests (*.arq)|*.arq" };
            if (diag.ShowDialog().GetValueOrDefault())
            {
                using (var stream = diag.OpenFile())
                {
                    // The request uses the same email evidence as the server request that failed.
                    LicenseManager.SaveRequest(LicenseEvidence.FromEmail(ResponseText), stream);                    
                    // Refreshes the flag right after the request is written, so bindings can show
                    // that a request is pending.
                    RequestOutstanding = LicenseManager.RequestOutstanding;
                }
            }
        }

        private void OnLoadClick(object sender, RoutedEventArgs e)
        {
            // Only existing ".cert" files can be chosen.
            var diag = new OpenFileDialog { DefaultExt = ".cert", CheckFileExists = true, Filter = "Arius License Certificate (*.cert)|*.cert", AddExtension = true };
            if (diag.ShowDialog().GetValueOrDefault())
            {
                // File evidence goes through the same error handling in LoadCertificate as the
                // server path.
                Certificate = LoadCertificate(LicenseEvidence.FromFile(diag.FileName));
                if ((Certificate != null) && Certificate.IsValid())
                {
                    DialogResult = true;
                    Close();
                }
                // Runs even after Close above, refreshing the flag after each file load attempt.
                RequestOutstanding = LicenseManager.RequestOutstanding;
            }
        }
    }
}
