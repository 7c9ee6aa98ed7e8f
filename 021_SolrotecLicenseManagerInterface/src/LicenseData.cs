using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solrotec.LicenseManager.Interface
{
    #region AriusCertificate

    /// <summary>
    /// DO NOT MODIFY! Add additional code in separate classes, since this file may be overwritten at any time.
    /// </summary>
    ///
    [XmlType(TypeName = "AriusCertificate", Namespace = Constants.Namespace)]
    public class AriusCertificateDataObject
    {
        /// <summary>
        /// Defaults give an empty license list, an expiration far in the future and an empty
        /// computer id, so a new certificate serializes with every element present.
        /// </summary>
        public AriusCertificateDataObject()
        {
            Licenses = new LicenseEntry[0];
            Expiration = new System.DateTime(2100, 1, 1);
            ComputerId = new ComputerIdDataObject();
        }

        /// <summary>
        /// One shared serializer, since building an XmlSerializer is costly; the default namespace
        /// must match the XmlType namespace.
        /// </summary>
        public static readonly XmlSerializer Serializer = new XmlSerializer(typeof(AriusCertificateDataObject), Constants.Namespace);
        [XmlElement(ElementName = "EmailAddress", Namespace = Constants.Namespace, Order = 0)]
        public string EmailAddress { get; set; }

        [XmlElement(ElementName = "ComputerId", Namespace = Constants.Namespace, Order = 1)]
        public ComputerIdDataObject ComputerId { get; set; }

        [XmlElement(ElementName = "Expiration", Namespace = Constants.Namespace, Order = 2)]
        public DateTime Expiration { get; set; }

        [XmlElement(ElementName = "GracePeriod", Namespace = Constants.Namespace, Order = 3)]
        public Int32 GracePeriod { get; set; }

        /// <summary>
        /// Each entry is written as a repeated License element directly under the certificate, not
        /// inside a wrapper element.
        /// </summary>
        [XmlElement(ElementName = "License", Namespace = Constants.Namespace, Order = 4)]
        public LicenseEntry[] Licenses { get; set; }
    }

    /// <summary>
    /// DO NOT MODIFY! Add additional code in separate classes, since this file may be overwritten at any time.
    /// </summary>
    ///
    [XmlType(TypeName = "LicenseEntry", Namespace = Constants.Namespace)]
    public class LicenseEntry
    {
        [XmlAttribute(AttributeName = "name", Namespace = Constants.Namespace)]
        public string Name { get; set; }

        /// <summary>
        /// Nullable so that an entry may omit the Expires element entirely.
        /// </summary>
        [XmlElement(ElementName = "Expires", Namespace = Constants.Namespace)]
        public DateTime? Expires { get; set; }

        /// <summary>
        /// XmlSerializer looks for this method by name; without it a null Expires would still be
        /// written as an element.
        /// </summary>
        public bool ShouldSerializeExpires()
        {
            return Expires != null;
        }

        /// <summary>
        /// The parameter is the element's text content, beside the name attribute and the optional
        /// Expires child.
        /// </summary>
        [XmlText()]
        public string Parameter { get; set; }
    }

    #endregion AriusCertificate

    #region ComputerId

    /// <summary>
    /// DO NOT MODIFY! Add additional code in separate classes, since this file may be overwritten at any time.
    /// </summary>
    ///
    [XmlType(TypeName = "ComputerId", Namespace = Constants.Namespace)]
    public class ComputerIdDataObject
    {
        public static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ComputerIdDataObject), Constants.Namespace);

        /// <summary>
        /// Unlike the other types, these members carry no explicit namespace, so they rely on the
        /// serializer default for their XML names.
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Holds the joined, upper-cased addresses produced by ComputerId, separated by the pipe
        /// delimiter.
        /// </summary>
        [XmlElement(ElementName = "MacAddresses", Order = 0)]
        public string MacAddresses { get; set; }

        [XmlElement(ElementName = "UUID", Order = 1)]
        public string UUID { get; set; }

        [XmlElement(ElementName = "OS", Order = 2)]
        public string OS { get; set; }
    }

    #endregion ComputerId
}
