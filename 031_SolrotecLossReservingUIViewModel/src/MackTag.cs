/*
 * Collects the Mack paid result tag names and the factory for the transformer that reads them.
 * Each Mack view model builds a transformer from the result map and segment index. It then asks
 * the transformer to read tags as scalars, rows, columns or matrices and assigns each result
 * through a callback. Every tag starts with MackPaid_, and changing a value changes which result
 * entry a view model receives.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Utility;

namespace Solrotec.LossReserving.UI.ViewModel
{
    static class MackTag
    {
        #region Data Tags
        public const string Residuals = "MackPaid_Residuals";
		public const string LinkRatios = "MackPaid_LinkRatios";
		public const string MeanResidDevl = "MackPaid_MeanResidDevl";
		public const string MeanResidExpo = "MackPaid_MeanResidExpo";
		public const string MeanResidCalr = "MackPaid_MeanResidCalr";
		public const string HeteroRelativities = "MackPaid_HeteroRelativities";
        public const string A2A = "MackPaid_A2A";
        public const string ExtrapCumMean = "MackPaid_ExtrapCumMean";
        public const string ExtrapExtMean = "MackPaid_ExtrapExtMean";
        public const string Aic = "MackPaid_Aic";
        public const string Bic = "MackPaid_Bic";
        public const string Mu = "MackPaid_Mu";
        public const string Sigma = "MackPaid_Sigma";
        public const string RSS = "MackPaid_RSS";
        public const string BoxOutlierList = "MackPaid_BoxOutlierList";
        public const string BoxPlotInfo = "MackPaid_BoxPlotInfo";
        public const string N = "MackPaid_N";
        public const string NormDataLineEnd1 = "MackPaid_NormDataLineEnd1";
        public const string NormDataLineEnd2 = "MackPaid_NormDataLineEnd2";
        public const string NormDataLineX = "MackPaid_NormDataLineX";
        public const string NormDataLineY = "MackPaid_NormDataLineY";
        public const string NormDataN = "MackPaid_NormDataN";
        public const string NormDataPValue = "MackPaid_NormDataPValue";
        public const string NormDataRSqr = "MackPaid_NormDataRSqr";
        public const string NumResiduals = "MackPaid_NumResiduals";
        public const string ResPlots1 = "MackPaid_ResPlots1";
        public const string PaidStDevA2AData = "MackPaid_PaidStDevA2AData";
        public const string PaidStDevA2ADataO = "MackPaid_PaidStDevA2ADataO";

        #endregion Data Tag
        

        #region Data Tag Helpers

        /// <summary>
        /// Returns a new TagDataTransformer on each call; callers pass their segment index, which
        /// defaults to -1 in their LoadFromMatlabResults signatures.
        /// </summary>
        public static ITagDataTransformer CreateDataTransformer(Dictionary<string, string> map, int index)
        {
            return new TagDataTransformer(map, index);
        }

        #endregion Data Tag Helpers
    }
}
