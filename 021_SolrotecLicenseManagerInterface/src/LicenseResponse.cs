using System.ServiceModel;
using System.Xml.Serialization;

namespace Solrotec.LicenseManager.Interface
{
    /// <summary>
    /// DO NOT MODIFY! Add additional code in separate classes, since this file may be overwritten at any time.
    /// </summary>
    ///
    [MessageContract(IsWrapped = false, WrapperNamespace = Constants.Namespace)]
    public class LicenseResponse
    {
        [MessageBodyMember(Name = "Certificate", Namespace = Constants.Namespace, Order = 0)]
        public string Certificate { get; set; }

        /// <summary>
        /// Has no MessageBodyMember attribute, so it is not part of the message body.
        /// </summary>
        public string AuthorizationCode { get; set; }

        public LicenseResponse()
        {
            // Starts empty rather than null, so callers can test the certificate without a null
            // check.
            Certificate = "";
        }
    }
}
