using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel
{
    /// <inheritdoc />
    /// <summary>
    /// Обеспечивает провайдер серий данных графиков на основе модели данных Box Whisker Graph
    /// </summary>
    public interface IBoxWhiskerModelSeriesProvider : IExhibitModelSeriesProviderBase
    {
        /// <summary>
        /// The box series plus the Selected row and outlier points drawn on top of it.
        /// </summary>
        BoxWhiskerModelAdapter GetBoxWhiskerSeries();

        SelectedAsDefaultDataAdapter GetSelectedBlockSeries();
        OutliersDataModelAdapter GetOutliersSeries();
    }
}
