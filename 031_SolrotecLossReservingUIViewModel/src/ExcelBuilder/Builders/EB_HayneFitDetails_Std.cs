/*
 * Exports the one-row grid built from FitViewModel.DataPart4 under eight MEF contract names
 * through the CommonEB_InputThetaData pipeline, with TableHeader4_1 as the title.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Hayne_BQ_Severity_Fit_Std", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Fit_Std", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CC_Severity_Fit_Std", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Fit_Std", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CL_Severity_Fit_Std", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Fit_Std", typeof(ExcelPartsBuilder))]

    [Export("Hayne_HC_Severity_Fit_Std", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Fit_Std", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_HayneFitDetails_Std : CommonEB_InputThetaData
    {
        protected override void SetMainPeriodData()
        {
            FitViewModel tri = _novusObject as FitViewModel;
            // Get2DArrayFrom1DArray turns the vector into a single row, e.g. {a, b, c} becomes a
            // 1-by-3 grid, so the base's shape-based steps see exactly one row.
            this.Data = this.Get2DArrayFrom1DArray(tri.DataPart4);
        }

        protected override string SetupTitle()
        {
            return ((FitViewModel)_novusObject).TableHeader4_1;
        }

    }
}
