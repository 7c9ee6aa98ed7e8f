using Belnevan.Client.Common;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// Values of MethodDefinition.Basis: whether a method's rows run down the exposure periods or
    /// the development ages (the report basis of the table library).
    /// </summary>
    public static class MethodBasis
    {
        public const int Exposure = (int)ReportBasis.Exposure;
        public const int Development = (int)ReportBasis.Development;
    }
}
