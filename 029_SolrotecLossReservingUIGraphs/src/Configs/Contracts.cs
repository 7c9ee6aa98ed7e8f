using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Configs.Styles;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs
{
    /// <summary>
    /// Used for creation of <see cref="ISeriesProvider"/>
    /// </summary>
    /// <param name="model"></param>
    /// <param name="configuration"></param>
    /// <param name="displaySettings"></param>
    /// <param name="mappedToColumn"></param>
    /// <returns></returns>
    public delegate TType SeriesProviderCreationDelegate<out TType>(ITableModel model,
        IChartConfiguration configuration, ProjectDisplayFormatSettings displaySettings, int? mappedToColumn)
        where TType : ISeriesProvider;

    /// <summary>
    /// Used for clonning of <see cref="ISeriesProvider"/>
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="reference"></param>
    /// <returns></returns>
    public delegate TType SeriesProviderClonningDelegate<out TType>(ISeriesProvider provider,
        CatalogItemReference reference) where TType : ISeriesProvider;
}
