using System.Linq;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel
    {
        /// <summary>
        /// Sends the engine the weights of the ultimates of every summary report (the formula
        /// driven assumptions) of every segment, one per exposure period, then has it recalculate
        /// the formulas that read them. Reshaping a segment clears the engine's weights, so this
        /// follows every reshape and a project load.
        /// </summary>
        public void PushWeightsToXEngine()
        {
            if (Segments == null)
                return;

            var reportIds = ObjectDefinitionManager.GetFdaRpids();
            foreach (var segment in Segments)
            {
                foreach (var report in reportIds.Select(segment.GetInputModel).OfType<IComparisonModel>())
                {
                    var options = report.GetOptions();
                    foreach (var ultimate in options.IncludedUltimates ?? Enumerable.Empty<Prirebex.Model.ReservePro.SelectedUltimate>())
                    {
                        ultimate.AdjustLatest(options.RowCount);
                        segment.SetWeights(report.CatalogRef.RPID, ultimate.Ultimate.RPID, ultimate.Latest);
                    }
                }
                segment.RefreshFormulasWithGetWeightsFunction();
            }
        }
    }
}
