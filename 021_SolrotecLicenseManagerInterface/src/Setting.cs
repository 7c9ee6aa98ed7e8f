/*
 * Holds shared definitions: the XML namespace used by the service contract and serialized types,
 * the IComputerId contract that ComputerId implements, and the Key enum, whose member names become
 * the dictionary keys for machine identity.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrotec.LicenseManager.Interface
{
    public static class Constants
    {
        public const string Namespace = "http://solrotec.com/Arius";
    }

    /// <summary>
    /// Identifies the current computer for license validation.
    /// </summary>
    public interface IComputerId
    {
        bool MultipleMacCards { get; }
        string AllMacCards { get; }
        string ComputerName { get; }
        string UUID { get; }
        string OS { get; }

        Dictionary<string, string> GetPcIdentification();
    }

    public enum Key
    {
        ComputerName,
        ActiveMacCard,
        AllMacCards,
        EMail,
        UUID,
        OS,
    }
}
