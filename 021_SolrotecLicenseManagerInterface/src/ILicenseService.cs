/*
 * Declares the WCF service contract, using document-style XmlSerializer messages, with a single
 * Authorize operation that takes a LicenseRequest and returns a LicenseResponse carrying the
 * certificate.
 */
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solrotec.LicenseManager.Interface
{
    [ServiceContract(Namespace = Constants.Namespace, SessionMode = SessionMode.Allowed)]
    [XmlSerializerFormat(Style = OperationFormatStyle.Document)]
    public interface ILicenseService
    {
        /// <summary>
        /// Returns info for the specified user.
        /// </summary>
        ///
        [OperationContract(Name = "Authorize")]
        LicenseResponse Authorize(LicenseRequest request);
    }
}
