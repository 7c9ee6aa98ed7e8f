/*
 * Enumerations for reserve layers, method types and report basis, the last using -1 for Missing.
 */
namespace Solrotec.ReservePro.ObjectModel
{
    public enum Layer
    {
        Net = 1,
        Gross = 2,
        Ceded = 3,
        Direct = 4,
        Assumed = 5
    }
}

namespace Belnevan.Client.Common
{
    public enum MethodType
    {
        Undefined = 0,
        Alae = 1,
        Claims = 2,
        Loss = 3,
        Premiums = 4,
        SalSub = 5,
        Ulae = 6,
        Assumption = 7,
        Exposures = 8,
        /// <summary>
        /// Aliases share values with earlier members, e.g. Cl equals Claims and both Subrogation
        /// and SuppStat equal SalSub, so ToString on such a value may return any of its names.
        /// </summary>
        UNDEFINED = Undefined,
        ALAE = Alae,
        ULAE = Ulae,
        Cl = Claims,
        Subrogation = SalSub,
        SuppStat = SalSub
    }

    public enum ReportBasis
    {
        Exposure = 0,
        Development = 1,
        Missing = -1
    }
}
