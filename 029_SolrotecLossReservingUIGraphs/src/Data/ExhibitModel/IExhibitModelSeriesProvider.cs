using System.Collections.Generic;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel
{
    public interface IExhibitModelSeriesProviderBase : ISeriesProvider<IExhibitModel>
    {
        /// <summary>
        /// Changing the mode is expected to change which series are returned.
        /// </summary>
        ExhibitGraphMode GraphMode { get; set; }
        /// <summary>
        /// Tables whose series are shown next to this exhibit's series for comparison.
        /// </summary>
        IObservableTableSet ComparisonTables { get; set; }

        /// <summary>
        /// Tables that can be added as comparisons.
        /// </summary>
        IEnumerable<CatalogItemReference> GetComparableTables();
    }

    /// <summary>
    /// Обеспечивает провайдер серий данных графиков на основе модели данных Exhibit таблицы
    /// Exhibit - это таблица, которая отображается в DataGrid и в которой задаются Selected параметры
    /// и которые используются для расчетов различных промежуточных результатов 
    /// </summary>
    public interface IExhibitModelSeriesProvider : IExhibitModelSeriesProviderBase
    {
        /// <summary>
        /// Null means the provider is not tied to a single column.
        /// </summary>
        int? MappedToColumn { get; set; }

        /// <summary>
        /// Each of these returns its own set of series from the exhibit, grouped by row kind.
        /// </summary>
        ICollection<IExhibitDataModelAdapter> GetTriangleData();
        ICollection<IExhibitDataModelAdapter> GetExternalSeries();
        ICollection<IExhibitDataModelAdapter> GetHistoricalSeries();
        ICollection<IExhibitDataModelAdapter> GetTailFactorSeries();
        ICollection<IExhibitDataModelAdapter> GetStatisticsSeries();
        /// <summary>
        /// A single adapter, because an exhibit has only one Selected row.
        /// </summary>
        IExhibitDataModelAdapter GetSelectedBlockSeries();
        IExhibitDataModelAdapter GetCumulativeDataModelAdapter();
        IExhibitDataModelAdapter GetRatioToUltimateModelAdapter();
    }
}
