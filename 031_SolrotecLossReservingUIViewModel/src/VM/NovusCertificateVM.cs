using LicenseManager;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// The licence certificate in force for this program. Every answer comes from the certificate
    /// (017's IAriusCertificate); with no certificate nothing is licensed.
    /// </summary>
    public static class NovusCertificateVM
    {
        private static IAriusCertificate _certificate;

        public static bool Deterministic => IsLicensed("Deterministic");

        public static bool HayneMLE => IsLicensed("HayneMLE");

        public static bool Mack => IsLicensed("Mack");

        public static bool OdpBootstrap => IsLicensed("OdpBootstrap");

        public static bool GLM => IsLicensed("GLM");

        public static bool IsLicensed(string licenseContext)
        {
            return _certificate != null && _certificate.IsLicensed(licenseContext);
        }

        public static string GetValue(string licenseContext)
        {
            return _certificate?.GetValue(licenseContext);
        }

        public static void Update(IAriusCertificate certificate)
        {
            _certificate = certificate;
        }
    }
}
