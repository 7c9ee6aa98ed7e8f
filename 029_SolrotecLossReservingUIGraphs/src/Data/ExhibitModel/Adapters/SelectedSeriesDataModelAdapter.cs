/*
 * Wraps one row of the exhibit's Selected block as a graph series, passing the row enum's integer
 * value to the base adapter as the row index.
 */
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    public class SelectedSeriesDataModelAdapter : ExhibitDataModelAdapter
    {
        public SelectedSeriesDataModelAdapter(
            IExhibitModelSeriesProvider provider,
            SelectedBlockRow blockRow,
            int? mappedToColumn)
            : base(provider, Prirebex.Model.Interface.ExhibitBlockType.Selected, (int) blockRow, mappedToColumn)
        {
        }

        /// <summary>
        /// Matching goes by type alone, so any two selected-series adapters match whichever rows
        /// they wrap.
        /// </summary>
        public override bool Matches(IDataAdapter other)
        {
            return other is SelectedSeriesDataModelAdapter;
        }

        public override string Name
        {
            get
            {
                // Only the ratio-to-ultimate row is renamed; if ObjectManager.Instance or
                // ProjectSettings is null, the ?. chain yields null and the name is just the
                // prefix.
                if (RowIndex == (int)SelectedBlockRow.RatioToUltimate)
                    return "Selections at " + ObjectManager.Instance?.ProjectSettings?.ValuationDate.ToString("d");
                return base.Name;
            }
        }
    }
}
