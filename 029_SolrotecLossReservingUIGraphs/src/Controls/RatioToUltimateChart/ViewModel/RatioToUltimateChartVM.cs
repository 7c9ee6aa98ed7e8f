/*
 * Drives a ratio-to-ultimate line chart that has two display modes. In normal mode,
 * CreateChartSeries wraps the model's ratio-to-ultimate adapter, its historical series and its
 * external series into line series held in SourceChartSeries. CreateComparisonRows builds a
 * comparison page that pairs the source ratio-to-ultimate series with the same series from another
 * model. IsCompareMode switches ChartSeries between the source set and the page at CurrentPage.
 * The paging commands move CurrentPage and refresh their enabled state, and name-change
 * subscriptions kept in Anchors relabel the comparison page.
 */
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.SyncfusionExt;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Prism.Commands;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using DataFormats = System.Windows.DataFormats;
using IDataObject = System.Windows.IDataObject;

namespace Solrotec.LossReserving.UI.Graphs.Controls.RatioToUltimateChart.ViewModel
{
    /// <summary>
    /// Adds the ratio-to-ultimate series layout and comparison paging to the base comparison chart;
    /// the model passed in must not be null.
    /// </summary>
    internal class RatioToUltimateChartVM : ComparisonChartBaseVM, IRatioToUltimateChartVM
    {
        #region FIELDS

        /// <summary>
        /// Each is enabled only while an earlier or later comparison page exists; CurrentPage and
        /// IsCompareMode re-raise CanExecuteChanged on both whenever they change.
        /// </summary>
        private readonly DelegateCommand _prevPageCommand;
        private readonly DelegateCommand _nextPageCommand;
        /// <summary>
        /// Hands dropped data objects to DropExhibitTable.
        /// </summary>
        private readonly DelegateCommand<IDataObject> _dropExhibitTableCommand;

        /// <summary>
        /// UnlinkFromSources sets this to null, so CreateChartSeries and CreateComparisonRows must
        /// not run after unlinking.
        /// </summary>
        private IExhibitModelSeriesProvider _model;

        private bool _isCompareMode;
        /// <summary>
        /// Index into ComparisonPages of the page shown in compare mode.
        /// </summary>
        private int _currentPage;

        private ChartSeriesCollection _sourceChartSeries;
        /// <summary>
        /// Each page built here holds two line series: the source series first, then the comparison
        /// series.
        /// </summary>
        private NotifyCollection<ChartSeriesCollection> _comparisonPages;

        #endregion
        #region PROPERTIES

        public ICommand PrevPageCommand => _prevPageCommand;
        public ICommand NextPageCommand => _nextPageCommand;
        public ICommand DropExhibitTableCommand => _dropExhibitTableCommand;

        protected override IExhibitModelSeriesProvider BaseModel => _model;

        public override bool IsCompareMode
        {
            get => _isCompareMode;
            set
            {
                // Reacts only to a real change, because SetProperty returns false for the same
                // value. Entering compare mode shows the current page, or nothing if there are no
                // pages. Leaving it rebuilds the source series from the model instead of reusing
                // the stored ones.
                if (SetProperty(ref _isCompareMode, value))
                {
                    if (_isCompareMode)
                        ShowComparisonPage(CurrentPage);
                    else
                        CreateChartSeries();
                    _prevPageCommand.RaiseCanExecuteChanged();
                    _nextPageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // Both commands are refreshed even when the value did not change.
                SetProperty(ref _currentPage, value);
                _prevPageCommand.RaiseCanExecuteChanged();
                _nextPageCommand.RaiseCanExecuteChanged();
            }
        }

        public ChartSeriesCollection SourceChartSeries
        {
            get => _sourceChartSeries;
            set => SetProperty(ref _sourceChartSeries, value);
        }
        public NotifyCollection<ChartSeriesCollection> ComparisonPages
        {
            get => _comparisonPages;
            set => SetProperty(ref _comparisonPages, value);
        }

        /// <summary>
        /// Builds a fresh collection on every read by mapping each line series to its view model
        /// through IHasVM; in compare mode it reads the page at CurrentPage.
        /// </summary>
        public NotifyCollection<IChartSeriesBaseVM> CurrentSeries => new NotifyCollection<IChartSeriesBaseVM>(IsCompareMode ? ComparisonPages[CurrentPage].Cast<IHasVM>().Select(a => a.ViewModel).Cast<IChartSeriesBaseVM>() : SourceChartSeries.Cast<IHasVM>().Select(a => a.ViewModel).Cast<IChartSeriesBaseVM>());
        #endregion

        #region CONSTRUCTOR

        public RatioToUltimateChartVM(IGraphControlVM graph, IExhibitModelSeriesProvider model)
            : base(graph, model)
        {
            Type = "RatioToUltimate";
            _model = model;

            // The base constructor has already run with this same model before this check.
            if(_model == null) throw new ArgumentException($"Input model should be typeof({nameof(IExhibitModelSeriesProvider)})");

            _prevPageCommand = new DelegateCommand(ShowPrevPage, CanShowPrevPage);
            _nextPageCommand = new DelegateCommand(ShowNextPage, CanShowNextPage);

            _dropExhibitTableCommand = new DelegateCommand<IDataObject>(DropExhibitTable);

            SourceChartSeries = new ChartSeriesCollection();
            ComparisonPages = new NotifyCollection<ChartSeriesCollection>();

            // The commands and both collections must exist first, because CreateChartSeries fills
            // SourceChartSeries and ShowSourceSeries reads it.
            CreateChartSeries();
            UpdatePrimaryAxisRange();
            UpdateChartTitles();
            Anchors.Add(ComparisonPages);

            ComparisonTablesReplaced(model);
        }

        #endregion

        #region METHODS

        protected override void UnlinkFromSources()
        {
            base.UnlinkFromSources();

            _model = null;
            _cmpModel = null;
        }

        public sealed override void CreateChartSeries()
        {
            SourceChartSeries.Clear();
            // The ratio-to-ultimate adapter comes first, then the historical series by name
            // descending, then the external series; null adapters are skipped below. For example,
            // historical names A, C, B follow the ratio series as C, B, A.
            IEnumerable<IDataAdapter> seriesData = Enumerable.Empty<IDataAdapter>()
                .Concat(new IExhibitDataModelAdapter[] { _model.GetRatioToUltimateModelAdapter() })
                .Concat(_model.GetHistoricalSeries().OrderByDescending(a => a.Name))
                .Concat(_model.GetExternalSeries());

            var series = new ChartSeriesCollection();

            if (seriesData != null)
                foreach (var dataAdapter in seriesData.Where(a => a != null))
                {
                    var seriesVm = new RatioToUltimateChartSeriesVM<IDataAdapter>(this, dataAdapter);
                    AriusLineSeries dataSeries = new AriusLineSeries { ViewModel = seriesVm };
                    series.Add(dataSeries);
                }

            // A new collection replaces the old one, so the series built here never go into the
            // collection cleared above.
            SourceChartSeries = series;
            ShowSourceSeries();
        }

        public override void UpdatePrimaryAxisRange()
        {
            if (Model.LabelsSource.Any())
            {
                // Label positions 1 to 10 give an axis from 1 to 10.5, with the extra half
                // extending past the last label.
                PrimaryAxisMax = Model.LabelsSource.Max(a => a.Position) + .5d;
                PrimaryAxisMin = Model.LabelsSource.Min(a => a.Position);
            }
            else
            {
                // With no labels, NaN is used for both ends.
                PrimaryAxisMax = double.NaN;
                PrimaryAxisMin = double.NaN;
            }
        }

        public override void UpdateChartTitles()
        {
            if (IsCompareMode)
            {
                // The name comes from the adapter of the page's first series, which is the source
                // series. It falls back to empty when that series is the placeholder without a
                // view model.
                string compareName = (CurrentSeries.FirstOrDefault() as IChartSeriesBaseVM<IDataAdapter>)
                    ?.Adapter?.Name ?? string.Empty;
                ChartTitle = Model.CatalogRefName + " - " + compareName;
                CompositeTitle = string.IsNullOrEmpty(Model.CatalogRefShortName) ? Model.CatalogRefName : Model.CatalogRefShortName;
            }
            else
                base.UpdateChartTitles();
        }

        private void ShowSourceSeries()
        {
            // Unlike ShowComparisonPage, this also refreshes Series.
            ChartSeries = SourceChartSeries;
            Series = CurrentSeries;
            UpdateChartTitles();
        }

        private void ShowComparisonPage(int page)
        {
            // With no pages there is nothing to show, so it returns quietly; with pages present,
            // an index out of range throws.
            if (ComparisonPages.Count <= 0) return;

            if (page < 0 || page >= ComparisonPages.Count)
            {
                throw new IndexOutOfRangeException("Column index is not in the range of AvailableSeries");
            }

            ChartSeries = ComparisonPages[page];
            UpdateChartTitles();
        }

        public bool CanShowPrevPage()
        {
            // Page 0 has no predecessor.
            return CurrentPage > 0;
        }

        public void ShowPrevPage()
        {
            // Checks again, so a direct call cannot move before the first page.
            if (!CanShowPrevPage()) return;

            CurrentPage--;
            ShowComparisonPage(CurrentPage);
        }

        public bool CanShowNextPage()
        {
            // With one page, next stays disabled; with no pages, Count - 1 is -1, so it is
            // disabled as well.
            return CurrentPage < ComparisonPages.Count - 1;
        }

        public void ShowNextPage()
        {
            if (!CanShowNextPage()) return;

            CurrentPage++;
            ShowComparisonPage(CurrentPage);
        }

        public override void CreateComparisonRows(IExhibitModelSeriesProvider cmpModel)
        {
            if (cmpModel == null) return;

            // Each call replaces any earlier page, so at most one comparison page exists.
            ComparisonPages.Clear();
            IExhibitDataModelAdapter cmpAdapter = cmpModel.GetRatioToUltimateModelAdapter();
            // ZeroFirst is set only on the comparison adapter, never on the source one.
            if (cmpAdapter != null) cmpAdapter.ZeroFirst = true;

            RatioToUltimateChartSeriesVM<IDataAdapter> cmpSeriesVm = new RatioToUltimateChartSeriesVM<IDataAdapter>(this, cmpAdapter)
            {
                RemoveComparisonCommand = new DelegateCommand(() => RemoveComparison(cmpModel.SourceModel.CatalogRef))
            };
            // A source series qualifies when the comparison view model Matches its view model.
            // Without a comparison adapter, no match is sought and the placeholder source series
            // carries only a label.
            var compareSeries = SourceChartSeries.OfType<IHasVM>().FirstOrDefault(a => cmpAdapter != null && cmpSeriesVm.Matches(a.ViewModel));
            AriusLineSeries sourceSeries = compareSeries != null
                ? new AriusLineSeries { ViewModel = compareSeries.ViewModel, IsSeriesVisible = true, Label = $"{(string.IsNullOrEmpty(_model.CatalogRefShortName) ? _model.CatalogRefName : _model.CatalogRefShortName)}" }
                : new AriusLineSeries { Label = "Ratio to Ultimate not presented in source Exhibit table" };

            // Labels prefer the short catalog name and fall back to the full name; a missing
            // comparison adapter gives the source label followed by " - not presented".
            AriusLineSeries cmpLineSeries = new AriusLineSeries { ViewModel = cmpSeriesVm, IsSeriesVisible = true, Label = cmpAdapter != null ? $"{(string.IsNullOrEmpty(cmpModel.CatalogRefShortName) ? cmpModel.CatalogRefName : cmpModel.CatalogRefShortName)}" : sourceSeries.Label + " - not presented" };

            var collection = new ChartSeriesCollection { sourceSeries, cmpLineSeries };

            ComparisonPages.Add(collection);

            Anchors.Add(cmpSeriesVm);
            // Renaming either model relabels the page through UpdateSeriesLabels.
            Anchors.Add(cmpModel.WhenPropertyChanged(x => x.CatalogRefName, _ => UpdateSeriesLabels()));
            Anchors.Add(cmpModel.WhenPropertyChanged(x => x.CatalogRefShortName, _ => UpdateSeriesLabels()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.CatalogRefName, _ => UpdateSeriesLabels()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.CatalogRefShortName, _ => UpdateSeriesLabels()));
            // In compare mode the view jumps back to the first page, and assigning CurrentPage
            // also refreshes both commands.
            if (IsCompareMode) ShowComparisonPage(CurrentPage = 0);
        }

        private void UpdateSeriesLabels()
        {
            // Only the first page is relabeled, which matches the single page that
            // CreateComparisonRows keeps.
            var collection = ComparisonPages.FirstOrDefault();
            foreach (var series in collection)
            {
                var cmpAdapter = (((series as IHasVM)?.ViewModel as IChartSeriesBaseVM<IDataAdapter>)?.Adapter);
                // Series without a view model, such as the placeholder, keep their fixed label.
                if (series != null && cmpAdapter != null)
                {
                    var name = cmpAdapter.SourceModel.CatalogRef.Name;
                    var shortName = cmpAdapter.SourceModel.CatalogRef.ShortName;
                    series.Label = $"{(string.IsNullOrEmpty(shortName) ? name : shortName)}";
                }
            }
        }

        #endregion

        #region INTERFACE IMPLEMENTATION

        /// <summary>
        /// Exposes the inherited HelpToolTip through the interface as an object.
        /// </summary>
        object IChartBaseVM.HelpToolTip => HelpToolTip;

        #endregion
    }
}
