/*
 * Exports the predicted-incrementals grid of a FitViewModel under eight MEF contract names,
 * reusing the CommonEB_InputTriangle pipeline and supplying only the data and the title. The base
 * SetDataParts calls SetMainTriangleData first, so Data comes from a clone of DataPart5 before any
 * later step reads its shape.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Hayne_BQ_Severity_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CC_Severity_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CL_Severity_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]

    [Export("Hayne_HC_Severity_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Fit_Predicted_Incrementals", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_HayneFitDetails_PredictedIncrementals : CommonEB_InputTriangle
    {
        protected override void SetMainTriangleData()
        {
            FitViewModel tri = _novusObject as FitViewModel;
            this.Data = (double[,])tri.DataPart5.Clone();
        }

        protected override string SetupTitle()
        {
            // The title is TableHeader5; the hard cast throws InvalidCastException for any other
            // object type.
            return ((FitViewModel)_novusObject).TableHeader5;
        }
    }
}
