/*
 * Exports an IExportable object under the ReservePro_Exhibit MEF contract through the
 * CommonEB_InputTriangle pipeline, supplying only the main data grid.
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
    [Export("ReservePro_Exhibit", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReservePro_Exhibit : CommonEB_InputTriangle
    {
        protected override void SetMainTriangleData()
        {
            IExportable tri = _novusObject as IExportable;
            // Data is assigned only when the cast succeeds; otherwise it keeps whatever value it
            // already held.
            if (tri != null)
                this.Data = tri.CloneDataPart();
        }
    }
}
