/*
 * Exports an IExportable object under the ReservePro_InputVM MEF contract through the
 * CommonEB_InputTriangle pipeline; its only step is copying the main grid via CloneDataPart.
 */
using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.ViewModel.Export.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Prirebex.Model;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("ReservePro_InputVM", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReservePro_InputVM : CommonEB_InputTriangle
    {
        protected override void SetMainTriangleData()
        {
            IExportable tri = _novusObject as IExportable;
            // If the object is not IExportable, Data is left untouched, because the copy happens
            // only inside this null check.
            if (tri != null)
                this.Data = tri.CloneDataPart();
        }
    }
}
