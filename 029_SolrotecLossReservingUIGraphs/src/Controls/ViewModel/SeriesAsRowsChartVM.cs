/*
 * Drives a chart that draws exhibit data rows as line series and switches between a source view
 * and a compare view. Outside compare mode, RowChartSeries holds one series for the selected block
 * and one for each triangle row. In compare mode, ComparisonRows holds one two-series chart per
 * source triangle row, pairing it with the same-named row of a comparison model, and CurrentRow
 * chooses which chart is shown. The prev/next commands step through those rows. Mode toggles, row
 * moves and display-setting changes go through ShowSourceRows or ShowComparisonRow, which retitle
 * the chart, and then the command guards are re-queried.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.SeriesAsRowsChart.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.SyncfusionExt;
using Prirebex.Model;
using Prism.Commands;
using System;
using System.Collections.Generic;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    /// <summary>
    /// Provides the source-model parts of the base comparison chart through the BaseModel,
    /// CreateChartSeries, CreateComparisonRows and UpdateChartTitles overrides, and keeps its own
    /// row navigation state.
    /// </summary>
    internal class SeriesAsRowsChartVM : ComparisonChartBaseVM, ISeriesAsRowsChartVM, IChartBaseVM
    {
        private readonly DelegateCommand _prevRowCommand;
        private readonly DelegateCommand _nextRowCommand;
        private readonly DelegateCommand<IDataObject> _dropExhibitTableCommand;
        /// <summary>
        /// The source provider, also handed to the base class as BaseModel; UnlinkFromSources
        /// clears it.
        /// </summary>
        private IExhibitModelSeriesProvider _model;

        #region Properties
        public ICommand PrevRowCommand => _prevRowCommand;
        public ICommand NextRowCommand => _nextRowCommand;
        public ICommand DropExhibitTableCommand => _dropExhibitTableCommand;

        private string _comparisonTitle;
        public string ComparisonTitle { get => _comparisonTitle; set => SetProperty(ref _comparisonTitle, value); }
        protected override IExhibitModelSeriesProvider BaseModel => _model;
        private bool _isCompareMode;
        public override bool IsCompareMode
        {
            get => _isCompareMode;
            set
            {
                // The branches run only on an actual change, so assigning the same mode again
                // neither redraws nor re-queries the commands.
                if (SetProperty(ref _isCompareMode, value))
                {
                    if (_isCompareMode)
                    {
                        // Clamping first keeps ShowComparisonRow from throwing when the row count
                        // has dropped; with no comparison rows it returns without changing the
                        // chart.
                        UpdateCurrentRow();
                        ShowComparisonRow(CurrentRow);
                    }
                    else
                    {
                        // Rebuilding the source series also points ChartSeries back at them and
                        // restores the non-compare titles.
                        CreateChartSeries();
                    }
                    UpdateCommands();
                }
            }
        }

        private int _currentRow;
        public int CurrentRow
        {
            get => _currentRow;
            set
            {
                SetProperty(ref _currentRow, value);
                // This runs even when the value is unchanged, so every assignment re-queries
                // prev/next availability.
                UpdateCommands();
            }
        }

        private ChartSeriesCollection _rowChartSeries;
        /// <summary>
        /// Series for the non-compare view, in the order built by CreateChartSeries.
        /// </summary>
        public ChartSeriesCollection RowChartSeries { get => _rowChartSeries; set => SetProperty(ref _rowChartSeries, value); }

        private NotifyCollection<ChartSeriesCollection> _comparisonRows;
        /// <summary>
        /// Charts for the compare view, indexed by CurrentRow; each holds the source series first
        /// and its comparison series second.
        /// </summary>
        public NotifyCollection<ChartSeriesCollection> ComparisonRows { get => _comparisonRows; set => SetProperty(ref _comparisonRows, value); }

        // The comparison row at CurrentRow in compare mode, when there is one; the source rows otherwise.
        private ChartSeriesCollection ShownRowSeries => IsCompareMode && CurrentRow >= 0 && CurrentRow < ComparisonRows.Count ? ComparisonRows[CurrentRow] : RowChartSeries;

        //returns sources of visible charts
        private IEnumerable<IChartSeriesBaseVM> CurrentSeries => ShownRowSeries
            .OfType<IHasVM>()
            .Select(a => a.ViewModel)
            .OfType<IChartSeriesBaseVM>()
            .ToList();

        #endregion Properties

        public SeriesAsRowsChartVM(IGraphControlVM graph, IExhibitModelSeriesProvider model) : base(graph, model)
        {
            Type = "SeriesAsRows";
            _model = model;
            // The check runs only after the base constructor has already received the model.
            if (_model == null)
            {
                throw new ArgumentException("Input model should be typeof(IExhibitModelSeriesProvider)");
            }

            // Each navigation command carries its own guard, so bound controls are enabled only
            // when a row exists in that direction.
            _prevRowCommand = new DelegateCommand(ShowPrevRow, CanShowPrevRow);
            _nextRowCommand = new DelegateCommand(ShowNextRow, CanShowNextRow);
            _dropExhibitTableCommand = new DelegateCommand<IDataObject>(DropExhibitTable);

            // RowChartSeries must exist before CreateChartSeries clears it.
            RowChartSeries = new ChartSeriesCollection();
            ComparisonRows = new NotifyCollection<ChartSeriesCollection>();
            CreateChartSeries();
            UpdatePrimaryAxisRange();
            UpdateChartTitles();

            // Both subscriptions are kept in Anchors: a change to the recent-row count re-clamps
            // CurrentRow, and a change to the date format retitles the chart.
            Anchors.Add(_model.DisplaySettings.WhenPropertyChanged(d => d.NumChartRecentRows, _ => NumChartRecentRowsUpdated()));
            Anchors.Add(_model.DisplaySettings.WhenPropertyChanged(d => d.DateFormat, _ => UpdateChartTitles()));

            ComparisonTablesReplaced(model);
        }

        protected override void UnlinkFromSources()
        {
            // Drops both model references once the base class has unlinked.
            base.UnlinkFromSources();
            _model = null;
            _cmpModel = null;
        }

        /// <summary>
        /// Sealed, so the constructor's call always runs this body. Example: with a selected block
        /// and triangle rows T1, T2 and T3, the series order is block, T3, T2, T1.
        /// </summary>
        public sealed override void CreateChartSeries()
        {
            RowChartSeries.Clear();

            //combine selected block and triangle sources
            var dataAdapters = Enumerable.Empty<IDataAdapter>()
                .Concat(new IExhibitDataModelAdapter[] { _model.GetSelectedBlockSeries() })
                .Concat(_model.GetTriangleData().Reverse());
            //create combined chart
            var chart = new ChartSeriesCollection();
            // Null adapters are skipped, so the collection can hold fewer series than sources, or
            // none.
            foreach (IDataAdapter adapter in dataAdapters.Where(a => a != null))
            {
                var vm = new SeriesAsRowsChartSeriesVM<IDataAdapter>(this, adapter);
                var series = new AriusFastLineSeries { ViewModel = vm };
                chart.Add(series);
            }
            RowChartSeries = chart;

            // Switches the displayed chart to the new collection and refills Series from it.
            ShowSourceRows();
        }

        //update X axis range based on current source
        public override void UpdatePrimaryAxisRange()
        {
            if (Model.LabelsSource.Any())
            {
                // Example: label positions 1 to 10 give an axis from 0.5 to 10.5, which is half a
                // unit of padding beyond the outer points; with no labels, both bounds become NaN.
                PrimaryAxisMax = Model.LabelsSource.Max(a => a.Position) + 0.5;
                PrimaryAxisMin = Model.LabelsSource.Min(a => a.Position) - 0.5;
            }
            else
            {
                PrimaryAxisMax = Double.NaN;
                PrimaryAxisMin = Double.NaN;
            }
        }

        public override void UpdateChartTitles()
        {
            if (!IsCompareMode)
            {
                // Outside compare mode, the base title is used and copied into ComparisonTitle so
                // that both headers match.
                base.UpdateChartTitles();
                ComparisonTitle = ChartTitle;
            }
            else
            {
                // The first series in a comparison row is the source series, so its adapter
                // supplies the row name, or an empty string when there is none. A model named Paid
                // with a row named Total gives "Paid - Total".
                var rowName = (CurrentSeries.FirstOrDefault() as IChartSeriesBaseVM<IDataAdapter>)?.Adapter?.Name
                    ?? string.Empty;
                ChartTitle = Model.CatalogRefName + " - " + rowName;
                // Uses the short name, and falls back to the full name when the short name is null
                // or empty.
                CompositeTitle = string.IsNullOrEmpty(Model.CatalogRefShortName) ? Model.CatalogRefName : Model.CatalogRefShortName;
                ComparisonTitle = ChartTitle;
            }
        }

        private void ShowSourceRows()
        {
            // Outside compare mode, CurrentSeries yields the view models of RowChartSeries, which
            // are what Series is refilled with.
            ChartSeries = RowChartSeries;
            Series.Clear();
            Series.AddRange(CurrentSeries);
            UpdateChartTitles();
        }

        /// <summary>
        /// An empty ComparisonRows makes this a no-op, while an index outside a non-empty list
        /// throws.
        /// </summary>
        private void ShowComparisonRow(int row)
        {
            if (ComparisonRows.Count == 0)
            {
                return;
            }
            if (row < 0 || row >= ComparisonRows.Count)
            {
                throw new IndexOutOfRangeException("Column index is not in the range of AvailableSeries");
            }
            ChartSeries = ComparisonRows[row];
            UpdateChartTitles();

            if (IsCompareMode)
            {
                UpdateSeriesLabels();
            }
        }
        /// <summary>
        /// Example: with three comparison rows, rows 1 and 2 allow prev, and only rows 0 and 1
        /// allow next, because 2 + 1 &lt; 3 fails.
        /// </summary>
        public bool CanShowPrevRow() => CurrentRow > 0;
        public void ShowPrevRow()
        {
            // Repeating the guard makes a direct call at the first or last row do nothing.
            if (!CanShowPrevRow())
            {
                return;
            }
            CurrentRow--;
            ShowComparisonRow(CurrentRow);
        }
        public bool CanShowNextRow() => CurrentRow + 1 < ComparisonRows.Count;
        public void ShowNextRow()
        {
            if (!CanShowNextRow())
            {
                return;
            }
            CurrentRow++;
            ShowComparisonRow(CurrentRow);
        }

        private void NumChartRecentRowsUpdated()
        {
            // Re-clamps against the current ComparisonRows; the row is redrawn only in compare
            // mode.
            UpdateCurrentRow();
            if (IsCompareMode)
            {
                ShowComparisonRow(CurrentRow);
            }

            UpdateCommands();
        }

        /// <summary>
        /// Raises a negative row to zero and lowers a row past the comparison rows to the last one.
        /// </summary>
        private void UpdateCurrentRow()
        {
            if (CurrentRow < 0)
            {
                CurrentRow = 0;
            }
            // With no comparison rows only the lower bound applies, so a row of 5 stays 5; with 3
            // rows it becomes 2.
            if (ComparisonRows.Count > 0 && CurrentRow >= ComparisonRows.Count)
            {
                CurrentRow = ComparisonRows.Count - 1;
            }
        }

        #region - methods to support comparison - 

        public ISeriesProvider GetComparisonModel(CatalogItemReference catRef)
        {
            // Builds a provider for another catalog entry from the source model, to serve as a
            // comparison.
            return SeriesProviderFactory.Create<IExhibitModelSeriesProvider>(_model, catRef);
        }

        public override void CreateComparisonRows(IExhibitModelSeriesProvider cmpModel)
        {
            // A null comparison model leaves the existing rows untouched.
            if (cmpModel == null)
            {
                return;
            }
            ComparisonRows.Clear();

            // Comparison rows follow the triangle data in its own order, unlike the reversed order
            // of the non-compare series.
            var sourceDataAdapters = _model.GetTriangleData().ToList<IDataAdapter>();
            var cmpDataAdapters = cmpModel.GetTriangleData().ToList<IDataAdapter>();

            // Both names use the short name, fall back to the full name, and then fall back to an
            // empty string.
            var sourceName = string.IsNullOrEmpty(_model.CatalogRefShortName) ? _model.CatalogRefName ?? "" : _model.CatalogRefShortName ?? "";
            var cmpName = string.IsNullOrEmpty(cmpModel.CatalogRefShortName) ? cmpModel.CatalogRefName ?? "" : cmpModel.CatalogRefShortName ?? "";

            // Every comparison series in this call shares one remove command, keyed by the
            // comparison model's source catalog reference.
            var removeCmpTableCommand = new DelegateCommand(() => RemoveComparison(cmpModel.SourceModel.CatalogRef));

            //create comparison rows
            foreach (IDataAdapter sourceAdapter in sourceDataAdapters.Where(a => a != null))
            {
                var vm = new SeriesAsRowsChartSeriesVM<IDataAdapter>(this, sourceAdapter);
                var series = new AriusFastLineSeries { ViewModel = vm, IsSeriesVisible = true, Label = sourceName, };

                // The first adapter with the same name is the match. With no match, the comparison
                // series gets a null adapter and a label such as "Not presented in Incurred".
                var cmpAdapter = cmpDataAdapters.FirstOrDefault(a => a.Name == sourceAdapter.Name);
                var cmpVm = new SeriesAsRowsChartSeriesVM<IDataAdapter>(this, cmpAdapter) { RemoveComparisonCommand = removeCmpTableCommand };
                var cmpSeries = new AriusFastLineSeries { ViewModel = cmpVm, IsSeriesVisible = true, Label = cmpAdapter == null ? "Not presented in " + cmpName : cmpName, };

                //create comparison chart
                var chart = new ChartSeriesCollection();
                chart.Add(series);
                chart.Add(cmpSeries);

                ComparisonRows.Add(chart);

                // Each comparison view model goes into Anchors alongside the subscriptions.
                Anchors.Add(cmpVm);
            }
            //subscribe to changes
            Anchors.Add(cmpModel.WhenPropertyChanged(x => x.CatalogRefName, _ => UpdateSeriesLabels()));
            // A name change on either model relabels the row that is on screen.
            Anchors.Add(cmpModel.WhenPropertyChanged(x => x.CatalogRefShortName, _ => UpdateSeriesLabels()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.CatalogRefName, _ => UpdateSeriesLabels()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.CatalogRefShortName, _ => UpdateSeriesLabels()));

            // With no rows, compare mode is turned off, which rebuilds the source view; otherwise
            // CurrentRow is lowered to the last row if needed and that row is shown.
            if (IsCompareMode)
            {
                if (ComparisonRows.Count == 0)
                {
                    IsCompareMode = false;
                }
                else
                {
                    if (CurrentRow >= ComparisonRows.Count)
                    {
                        CurrentRow = ComparisonRows.Count - 1;
                    }
                    ShowComparisonRow(CurrentRow);
                }
            }
        }

        private void UpdateSeriesLabels()
        {
            // In compare mode, each label uses the adapter's source catalog short name, or the
            // full name when the short name is empty; otherwise it uses the adapter name. A series
            // without an adapter, such as an unmatched comparison, keeps its label.
            foreach (var vm in CurrentSeries.OfType<IChartSeriesBaseVM<IDataAdapter>>())
            {
                var sourceAdapter = vm.Adapter;
                if (sourceAdapter == null)
                {
                    continue;
                }
                string sourceName = IsCompareMode ? sourceAdapter.SourceModel.CatalogRef.Name : sourceAdapter.Name;
                string sourceShortName = IsCompareMode ? sourceAdapter.SourceModel.CatalogRef.ShortName : sourceAdapter.Name;
                // The series to relabel is the one in the shown row whose view model is this one.
                ChartSeries series = ShownRowSeries
                    .OfType<IHasVM>()
                    .FirstOrDefault(x => x.ViewModel == vm) as ChartSeries;
                if (series != null)
                {
                    series.Label = string.IsNullOrEmpty(sourceShortName) ? sourceName : sourceShortName;
                }
            }
        }

        #endregion - methods to support comparison - 

        private void UpdateCommands()
        {
            // Makes bound controls re-query CanShowPrevRow and CanShowNextRow.
            _prevRowCommand.RaiseCanExecuteChanged();
            _nextRowCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Explicit implementation exposes the base HelpToolTip through IChartBaseVM.
        /// </summary>
        object IChartBaseVM.HelpToolTip => HelpToolTip;
    }
}
