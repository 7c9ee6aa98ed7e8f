using System.ServiceModel;
using System.Xml.Serialization;

namespace Solrotec.LicenseManager.Interface
{
    #region LicenseRequest

    /// <summary>
    /// DO NOT MODIFY! Add additional code in separate classes, since this file may be overwritten at any time.
    /// </summary>
    ///
    [MessageContract(IsWrapped = false, WrapperNamespace = Constants.Namespace)]
    [XmlType(TypeName = "LicenseRequest", Namespace = Constants.Namespace)]
    public class LicenseRequest
    {
        public static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LicenseRequest), Constants.Namespace);

        [MessageBodyMember(Name = "Email", Namespace = Constants.Namespace, Order = 0)]
        public string Email { get; set; }

        /// <summary>
        /// Sent as a string, presumably the XML from ComputerId.ToXml, rather than as a structured
        /// element.
        /// </summary>
        [MessageBodyMember(Name = "ComputerId", Namespace = Constants.Namespace, Order = 1)]
        public string ComputerId { get; set; }

        [MessageBodyMember(Name = "AriusVersion", Namespace = Constants.Namespace, Order = 2)]
        public string AriusVersion { get; set; }
    }

    #endregion LicenseRequest
}
