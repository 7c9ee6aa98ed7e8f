/*
 * Two exported builders reuse the CommonEB_InputTriangle layout for a FitViewModel and differ only
 * in which of its two tables they output. The Cumulative builder takes DataPart1 and TableHeader1,
 * and the Incremental builder takes DataPart2 and TableHeader2. Each overrides only the data and
 * title hooks, so the rest of the layout comes from the shared base class.
 */
using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    /// <summary>
    /// fit details for Cumulative
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Hayne_BQ_Severity_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Fit_Cumulative", typeof(ExcelPartsBuilder))]
    public class EB_HayneFitDetails_Cumulative : CommonEB_InputTriangle
    {

        protected override void SetMainTriangleData()
        {
            var input = _novusObject as FitViewModel;
            // Clone gives Data its own copy of the array, so changes made while building the sheet
            // do not alter DataPart1 on the view model.
            Data = (double[,])input.DataPart1.Clone();
        }
        protected override string SetupTitle()
        {
            // The direct cast throws InvalidCastException if _novusObject is not a FitViewModel,
            // whereas the as cast in SetMainTriangleData would give null instead.
            return ((FitViewModel)_novusObject).TableHeader1;
        }


    }

    /// <summary>
    /// fit details for Incrementals
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Hayne_BQ_Severity_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_Fit_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Fit_Incremental", typeof(ExcelPartsBuilder))]
    public class EB_HayneFitDetails_Incremental : CommonEB_InputTriangle
    {

        protected override void SetMainTriangleData()
        {
            var input = _novusObject as FitViewModel;
            // This is the same copy step as the cumulative builder, taken from the second data
            // part.
            Data = (double[,])input.DataPart2.Clone();
        }
        protected override string SetupTitle()
        {
            // The title comes from TableHeader2 to match DataPart2.
            return ((FitViewModel)_novusObject).TableHeader2;
        }

    }


}
