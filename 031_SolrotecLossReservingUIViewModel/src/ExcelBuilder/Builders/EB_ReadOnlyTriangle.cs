/*
 * Exports fitted-incrementals triangles through the EB_InputTriangle pipeline under three MEF
 * contract names, with IsReadOnly turned on at construction.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Glm_Fitted_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Paid_Loss_FittedIncrementalsTriangle", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_FittedIncrementalsTriangle", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_ReadOnlyTriangle : EB_InputTriangle
    {
        public EB_ReadOnlyTriangle()
        {
            // Set in the constructor, so it is already in place before any export step runs.
            this.IsReadOnly = true;
        }
    }
}
