/*
 * Builds graph series adapters over an exhibit model and caches them by block type, so each
 * block's adapters are created once and then reused. When addSeries is true, the constructor
 * gathers triangle, comparable, historical, statistics and selected-block adapters into Series. It
 * registers the disposable ones as anchors and subscribes to global data changes so that the
 * model's SuppressStatistics flag reaches the statistics adapters. Adapters are made through
 * protected virtual factory methods, each given the current mapped column, and a later
 * MappedToColumn change is pushed to the adapters held in Series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel
{
    public class ExhibitModelSeriesProvider : SeriesProviderBase, IExhibitModelSeriesProvider
    {
        private readonly IExhibitModel _model;

        /// <summary>
        /// Series drawn on the graph; filled only by the constructor, and the set that
        /// MappedToColumn changes are pushed to.
        /// </summary>
        protected readonly List<IDataAdapter> Series = new List<IDataAdapter>();

        private IExhibitDataModelAdapter _selectedDataModelAdapter;
        private IExhibitDataModelAdapter _cumulativeSeries;
        private IExhibitDataModelAdapter _postProcessed;
        /// <summary>
        /// Lazy per-block cache: the first request for a block builds its adapters, and later
        /// requests reuse those instances, so statistics flag updates reach the same adapters
        /// placed in Series.
        /// </summary>
        private readonly Dictionary<ExhibitBlockType, ICollection<IExhibitDataModelAdapter>> _adaptersRepository; 

        private int? _mappedToColumn;
        /// <summary>
        /// Last SuppressStatistics value seen, compared on each global data change to detect a
        /// flip.
        /// </summary>
        private bool _suppressStatistics;

        public ExhibitModelSeriesProvider(IExhibitModel model, IDisplaySettings displaySettings, int? mappedToColumn, bool addSeries = true) :
            base(model, displaySettings)
        {
            _model = model;
            _adaptersRepository = new Dictionary<ExhibitBlockType, ICollection<IExhibitDataModelAdapter>>();
            _suppressStatistics = SourceModel.SuppressStatistics;
            _mappedToColumn = mappedToColumn;

            if (addSeries)
            {
                Series.AddRange(GetTriangleData());
                Series.AddRange(GetExternalSeries());
                Series.AddRange(GetHistoricalSeries());
                Series.AddRange(GetStatisticsSeries());
                Series.AddChecked(GetSelectedBlockSeries());
                Series.AddChecked(GetCumulativeDataModelAdapter());
                Series.AddChecked(GetRatioToUltimateModelAdapter());
                // Disposable series go into Anchors alongside the subscription below.
                Anchors.AddRange(Series.OfType<IDisposable>());
                Anchors.Add(GlobalDataChanged.Subscribe(feedback =>
                {
                    // Acts and reports WorkDone only when the flag really changed, so unrelated
                    // data changes leave the statistics adapters untouched.
                    if (_suppressStatistics != SourceModel.SuppressStatistics)
                    {
                        _suppressStatistics = SourceModel.SuppressStatistics;
                        GetStatisticsSeries().ForEach(x => x.SuppressStatistics = _suppressStatistics);
                        feedback.WorkDone.OnNext(true);
                    }
                }));
                // Initial push, since the subscription reacts only to later changes.
                GetStatisticsSeries().ForEach(x => x.SuppressStatistics = _suppressStatistics);
                ForceLabelsRecalculation(false);
            }
        }

        public IExhibitModel SourceModel => SourceModelBase as IExhibitModel;

        public override NotifyCollection<ILabelPosition> LabelsSource { get; set; }

        public override DataSourceType DataSourceType => DataSourceType.Exhibits;

        public override string XAxisName
        {
            // In exposure mode the axis takes the simplified exposure axis name; otherwise the x
            // axis runs over development periods.
            get { return GraphMode == ExhibitGraphMode.Exposure
                        ? Classes.LabelsNames.Simplify(SourceModel.ExposureAxis.Name)
                        : "Development period"; }
        }

        public int? MappedToColumn
        {
            get { return _mappedToColumn; }
            set
            {
                if (_mappedToColumn != value)
                {
                    _mappedToColumn = value;
                    // Only ExhibitDataModelAdapter instances in Series get the new column; cached
                    // adapters outside Series, such as tail factor ones, keep the value they were
                    // built with.
                    Series.OfType<ExhibitDataModelAdapter>().ForEach(x => x.MappedToColumn = value);
                }
            }
        }

        /// <summary>
        /// Falls back to the "N" format when the model does not supply one.
        /// </summary>
        public override string NumberFormat => (SourceModel as IFormatStringProvider)?.NumberFormat ?? "N";

        public ExhibitGraphMode GraphMode { get; set; }

        public ICollection<IExhibitDataModelAdapter> GetTriangleData()
        {
            if (!_adaptersRepository.ContainsKey(ExhibitBlockType.Triangle))
            {
                // With a mapped column there is one triangle row per development period, otherwise
                // one per exposure period; for example, a mapped column with 10 development
                // periods gives adapters for row indices 0 to 9.
                var count = MappedToColumn.HasValue ? _model.DevelopmentAxis.Count : _model.ExposureAxis.Count;
                _adaptersRepository.Add(ExhibitBlockType.Triangle,
                                        Enumerable.Range(0, count)
                                                  .Select(rowIndex => CreateTriangleAdapter(rowIndex)).ToCollection());
            }

            return _adaptersRepository[ExhibitBlockType.Triangle].ToCollection();
        }

        public IEnumerable<CatalogItemReference> GetComparableTables()
        {
            return _model.GetComparableTables();
        }

        public ICollection<IExhibitDataModelAdapter> GetExternalSeries()
        {
            return GetDataModelAdapters(ExhibitBlockType.Comparable);
        }

        public ICollection<IExhibitDataModelAdapter> GetHistoricalSeries()
        {
            return GetDataModelAdapters(ExhibitBlockType.Historical);
        }

        public ICollection<IExhibitDataModelAdapter> GetTailFactorSeries()
        {
            return GetDataModelAdapters(ExhibitBlockType.TailFactor);
        }

        public ICollection<IExhibitDataModelAdapter> GetStatisticsSeries()
        {
            return GetDataModelAdapters(ExhibitBlockType.Statistics);
        }

        public IExhibitDataModelAdapter GetCumulativeDataModelAdapter()
        {
            // Created on first call and reused afterwards, so the instance added to Series is the
            // one later callers receive.
            return _cumulativeSeries ?? (_cumulativeSeries = CreateSelectedSeriesAdapter(SelectedBlockRow.Cumulative));
        }

        public IExhibitDataModelAdapter GetRatioToUltimateModelAdapter()
        {
            return _postProcessed ?? (_postProcessed = CreateSelectedSeriesAdapter(SelectedBlockRow.RatioToUltimate));
        }

        public IExhibitDataModelAdapter GetSelectedBlockSeries()
        {
            if (_selectedDataModelAdapter == null)
            {
                // With no Selected block the method returns null and tries again on the next call,
                // once the block may exist.
                if (SourceModel?.Selected != null)
                {
                    _selectedDataModelAdapter = CreateSelectedDataModelAdapter();
                }
            }
            return _selectedDataModelAdapter;
        }

        protected override IEnumerable<IDataAdapter> GetLabelsSourceAdapters()
        {
            // Exposure mode labels only the triangle rows.
            if (GraphMode == ExhibitGraphMode.Exposure)
                return GetTriangleData();

            // In development mode, the selected and historical rows join the triangle rows, and
            // the combined order is reversed before labelling.
            return GetTriangleData().ConcatChecked(GetSelectedBlockSeries()).ConcatChecked(GetHistoricalSeries()).Reverse();
        }

        #region Data Adapters creation

        /// <summary>
        /// Factory hooks like this one let subclasses substitute other adapter types while keeping
        /// the caching above.
        /// </summary>
        protected virtual IExhibitDataModelAdapter CreateTriangleAdapter(int rowIndex)
        {
            return
                new ExhibitTriangleModelAdapter(this, rowIndex, _mappedToColumn);
        }

        protected virtual IExhibitDataModelAdapter CreateSelectedSeriesAdapter(SelectedBlockRow block)
        {
            return new SelectedSeriesDataModelAdapter(this, block, _mappedToColumn);
        }

        protected virtual IExhibitDataModelAdapter CreateSelectedDataModelAdapter()
        {
            return
                new SelectedAsDefaultDataAdapter(this, _mappedToColumn);
        }

        protected virtual IExhibitDataModelAdapter CreateExhibitDataModelAdapter(ExhibitBlockType blockType, int rowIndex)
        {
            return
                new ExhibitDataModelAdapter(this, blockType, rowIndex, _mappedToColumn);
        }

        private ICollection<IExhibitDataModelAdapter> GetDataModelAdapters(ExhibitBlockType blockType)
        {
            if (!_adaptersRepository.ContainsKey(blockType))
            {
                // Builds one adapter per row reported by GetBlockLength and stores them as a
                // read-only list; a block length of zero caches an empty list, which is not
                // rebuilt later.
                _adaptersRepository.Add(blockType, Enumerable.Range(0, _model.GetBlockLength(blockType))
                .Select(rowIndex => CreateExhibitDataModelAdapter(blockType, rowIndex)).ToList().AsReadOnly());
            }
            return _adaptersRepository[blockType];
        }

        #endregion
    }
}
