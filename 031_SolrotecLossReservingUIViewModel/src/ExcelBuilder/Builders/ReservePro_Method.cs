/*
 * Exports a method view under the ReservePro_Method MEF contract through CommonEB_InputTriangle.
 * It fills in the hooks the base calls for IExportable objects: the main data, the totals row and
 * its header, and the rows after the totals with their headers and row offset. Each hook returns
 * early when the object is not of the type it needs.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders;
using Solrotec.LossReserving.UI.ViewModel.Export.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using System.ComponentModel.Composition;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("ReservePro_Method", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReservePro_Method : CommonEB_InputTriangle
    {
        protected override void SetMainTriangleData()
        {
            IExportable tri = _novusObject as IExportable;
            if (tri == null)
                return;
            // This runs before the base calls the totals and post-total hooks, so PostData and its
            // offset are in place by the time SetupRowsOffsetWithDataTotals runs.
            this.Data = tri.CloneDataPart();
            this.PostData = tri.ClonePostTotalDataPart();
            this.SetPostTotalData_RowsOffset();
        }

        protected override void SetTotalsData()
        {            
            ExportMethodViewModel tri = _novusObject as ExportMethodViewModel;
            // Totals are skipped when the view reports none, which leaves DataTotals as it was.
            if (tri == null || !tri.HasTotals())
                return;
            this.DataTotals = tri.CloneTotalPart();
            this.GetNaNInfinity_OnDataTotalsPartCells();
        }

        protected override void SetTotalRowHeader()
        {
            ExportMethodViewModel tri = _novusObject as ExportMethodViewModel;
            if (tri == null)
                return;

            this.TotalRowHeader = tri.GetTotalRowHeader();
        }

        protected override void SetPostTotalsData()
        {
            ExportMethodViewModel tri = _novusObject as ExportMethodViewModel;
            // Only when HasPostTotalData is true does this clone replace PostData and run the
            // NaN/infinity step on it.
            if (tri == null || !tri.HasPostTotalData())
                return;
            this.PostData = tri.ClonePostTotalDataPart();
            this.GetNaNInfinity_OnPostDataPartCells();
        }

        protected override void SetPostTotalRowHeaders()
        {
            ExportMethodViewModel tri = _novusObject as ExportMethodViewModel;
            if (tri == null)
                return;

            this.PostTotalRowHeaders = tri.GetPostTotalRowHeaders();
        }

        protected override void SetPostTotalData_RowsOffset()
        {
            ExportMethodViewModel tri = _novusObject as ExportMethodViewModel;
            if (tri == null)
                return;

            this.PostDataRowOffset = tri.GetPostTotalData_RowsOffset();
        }
    }
}
