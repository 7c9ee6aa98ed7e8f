/*
 * Fills the main data block for input triangle worksheets. It is a non-shared MEF part exported
 * under many contract names, from cumulative and incremental losses to outlier and
 * actual-versus-expected triangles. Only the step that fills Data is overridden here, and the rest
 * of the table setup comes from the shared input-triangle builder.
 */
using CommonBuilders = Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    /// <summary>
    /// Each Export adds another contract name for the same builder, and NonShared gives every
    /// lookup its own instance, so Data set for one sheet stays separate from another.
    /// </summary>
    [Export("Case_ALAE_Reserves", typeof(ExcelPartsBuilder))]

    [Export("Paid_Loss_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Paid_Loss_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_Incremental", typeof(ExcelPartsBuilder))]
    [Export("Paid_Loss_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_Outlier", typeof(ExcelPartsBuilder))]

    [Export("Reported_Claims_Cumulative", typeof(ExcelPartsBuilder))]
    [Export("Reported_Claims_Incremental", typeof(ExcelPartsBuilder))]

    [Export("Hayne_BQ_Severity_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_Outlier", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Outlier", typeof(ExcelPartsBuilder))]

    [Export("Glm_Actual_Vs_Expected_Triangle", typeof(ExcelPartsBuilder))]
    [Export("Paid_Loss_ActualVsExpectedTriangle", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_ActualVsExpectedTriangle", typeof(ExcelPartsBuilder))]

    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class EB_InputTriangle : CommonBuilders.CommonEB_InputTriangle
    {

		#region Methods

		//this method sets the main data triangle
        //it is shared by both Loss Tables and Count tables
        protected override void SetMainTriangleData()
        {
            // _novusObject must be a Triangle here, because the as-cast gives null for any other
            // type.
            Triangle tri = this._novusObject as Triangle;
            // Cloning gives Data its own array of doubles, so changing cells while the sheet is
            // built leaves the triangle's DataPart unchanged.
            this.Data = (double[,])tri.DataPart.Clone();
        }
		
        #endregion Methods
    }
}
