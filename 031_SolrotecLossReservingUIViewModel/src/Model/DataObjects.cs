using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Catalogue types of data objects the stochastic table mapper treats by name.
    /// </summary>
    public static class DataObjects
    {
        /// <summary>
        /// Selected loss development factors: the factor data of an exhibit or a method (the
        /// engine's catalogue types factor data of those objects as FactorWeightedData), a vector
        /// of factors rather than a table of amounts, so never a stochastic input.
        /// </summary>
        public const DataObjectType Selected_LDF_Vector = DataObjectType.FactorWeightedData;
    }
}
