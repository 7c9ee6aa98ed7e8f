/*
 * Exposes the development periods of a residual graph as axis labels tagged with group numbers
 * from a HeteroAdjGroupsTable. The constructor builds a grid view over the table before wrapping
 * the periods, because WrapAxisLabel reads that view. DevLabels returns a new list of the same
 * labels on each call.
 */
using System.Collections.Generic;
using System.Linq;

using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.GridViewSource;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class HeteroSelectionVM
    {
        IGridDataSource<double> heteroViewSource;

        public HeteroAdjGroupsTable HeteroGroups
        {
            get;
            private set;
        }

        public ResidualGraphVM Residuals
        {
            get;
            private set;
        }

        public HeteroSelectionVM(HeteroAdjGroupsTable heteroGroups, ResidualGraphVM residuals)
        {
            this.HeteroGroups = heteroGroups;
            this.Residuals = residuals;

            heteroViewSource = GridViewSource.Get<double>(heteroGroups, "RowData7");

            devPeriods = Residuals.DevPeriods.Select(WrapAxisLabel).ToList();
        }

        List<DevPeriodLabel> devPeriods;

        public IList<IGraphAxisMark> DevLabels
        {
            get{ return devPeriods.ToList<IGraphAxisMark>(); }
        }

        /// <summary>
        /// Select passes each period with its index, and the group number comes from row 0 at that
        /// column. Past the grid's width, or when there is no grid, the label keeps its default
        /// group number.
        /// </summary>
        private DevPeriodLabel WrapAxisLabel(double d, int idx)
        {
            DevPeriodLabel l = new DevPeriodLabel(d);
            if (heteroViewSource != null && idx < heteroViewSource.Width)
            {
                l.GroupNumber = (int)heteroViewSource[0, idx];
            }
            return l;
        }

    }
}
