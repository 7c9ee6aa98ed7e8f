/*
 * A view model that shows one triangle column at a time as a set of line series. The constructor
 * builds one ChartSeriesCollection per non-null triangle adapter. ShowColumn swaps the chosen
 * collection into ChartSeries and Series and refreshes the titles. The column commands move
 * CurrentColumn, which also writes the index to the model's MappedToColumn. The series commands
 * cycle a selection through the visible series ordered by their first value, and dragging a
 * selected-block series writes the dragged value back through its adapter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.SeriesAsColumnsChart.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.SyncfusionExt;
using Prism.Commands;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    [ExcludeFromCodeCoverage]
    internal class SeriesAsColumnsChartVM : ChartBaseVM<IExhibitModelSeriesProvider>, ISeriesAsColumnsChartVM, ISupportReportErrorRequest
    {
        /// <summary>
        /// The column commands have CanExecute predicates, which the CurrentColumn setter
        /// re-queries so the buttons disable at the first and last column.
        /// </summary>
        private readonly DelegateCommand _prevColumnCommand;
        private readonly DelegateCommand _nextColumnCommand;
        private readonly DelegateCommand _selectNextSeriesCommand;
        private readonly DelegateCommand _selectPrevSeriesCommand;

        private IExhibitModelSeriesProvider _model;

        /// <summary>
        /// Starts at -1, so the first SelectNextSeries picks index 0 and the first SelectPrevSeries
        /// picks the last entry. Both methods share it, and changing column does not reset it.
        /// </summary>
        private int _selectedSeriesIndex;

        public ICommand PrevColumnCommand { get { return _prevColumnCommand; } }
        public ICommand NextColumnCommand { get { return _nextColumnCommand; } }
        public ICommand SelectNextSeriesCommand { get { return _selectNextSeriesCommand; } }
        public ICommand SelectPrevSeriesCommand { get { return _selectPrevSeriesCommand; } }

        private int _currentColumn;
        public int CurrentColumn
        {
            get { return _currentColumn; }
            // The setter refreshes both commands and pushes the index to the model on every
            // assignment, even an unchanged one. It relies on _model, so it is only usable before
            // UnlinkFromSources clears that field.
            set
            {
                SetProperty(ref _currentColumn, value);
                _nextColumnCommand.RaiseCanExecuteChanged();
                _prevColumnCommand.RaiseCanExecuteChanged();
                _model.MappedToColumn = _currentColumn;
            }
        }

        private string _columnTitle;
        public string ColumnTitle { get { return _columnTitle; } set { SetProperty(ref _columnTitle, value); } }

        /// <summary>
        /// Gives -1 when HighlightedSeries is not in the current column's list.
        /// </summary>
        public int HighlightedSeriesIndex { get { return CurrentSeries.IndexOf(HighlightedSeries); } }

        private NotifyCollection<ChartSeriesCollection> _availableChartSeries;
        public NotifyCollection<ChartSeriesCollection> AvailableChartSeries
        {
            get { return _availableChartSeries; }
            set { SetProperty(ref _availableChartSeries, value); }
        }

        /// <summary>
        /// Builds a new list on every read from the collection at CurrentColumn, so at least one
        /// column must exist. Only series that implement IHasVM and whose ViewModel is an
        /// IChartSeriesBaseVM are kept.
        /// </summary>
        public IList<IChartSeriesBaseVM> CurrentSeries
        {
            get
            {
                return
                    AvailableChartSeries[CurrentColumn]
                        .OfType<IHasVM>()
                        .Select(a => a.ViewModel)
                        .OfType<IChartSeriesBaseVM>()
                        .ToList();
            }
        }

        public Prism.Interactivity.InteractionRequest.InteractionRequest<Prism.Interactivity.InteractionRequest.Notification> ReportErrorRequest { get; private set; }

        public SeriesAsColumnsChartVM(IGraphControlVM graph, IExhibitModelSeriesProvider model)
            : base(graph, model)
        {
            ReportErrorRequest = new Prism.Interactivity.InteractionRequest.InteractionRequest<Prism.Interactivity.InteractionRequest.Notification>();
            Type = "SeriesAsColumns";
            _model = model;

            // The check runs after the base constructor has already received the model, and it
            // only rejects null.
            if (_model == null)
            {
                throw new ArgumentException("Input model should be typeof(IExhibitModelSeriesProvider)");
            }

            _prevColumnCommand = new DelegateCommand(ShowPrevColumn, CanShowPrevColumn);
            _nextColumnCommand = new DelegateCommand(ShowNextColumn, CanShowNextColumn);
            _selectNextSeriesCommand = new DelegateCommand(SelectNextSeries);
            _selectPrevSeriesCommand = new DelegateCommand(SelectPrevSeries);
            _selectedSeriesIndex = -1;

            AvailableChartSeries = new NotifyCollection<ChartSeriesCollection>();

            // Series must exist before the axis range and ShowColumn use them.
            CreateChartSeries();
            UpdatePrimaryAxisRange();

            // Assigning null first means the second assignment always differs from the previous
            // value.
            _model.MappedToColumn = null; _model.MappedToColumn = CurrentColumn;
            // Returns without error when there are no columns.
            ShowColumn(CurrentColumn);
        }

        protected override void UnlinkFromSources()
        {
            base.UnlinkFromSources();

            // Setting the backing fields directly raises no property notifications.
            _model = null;
            _availableChartSeries = null;
        }

        public sealed override void CreateChartSeries()
        {
            ChartSeries.Clear();

            var triangle = _model.GetTriangleData();

            // Built once and shared by every column: statistics, then historical sorted by name
            // descending, then external, then selected-block. This order becomes the series order
            // after the triangle series.
            var adapters =
                Enumerable.Empty<IDataAdapter>()
                    .Concat(_model.GetStatisticsSeries())
                    .Concat(_model.GetHistoricalSeries().OrderByDescending(a => a.Name))
                    .Concat(_model.GetExternalSeries())
                    .ConcatChecked<IDataAdapter>(_model.GetSelectedBlockSeries())
                        .ToList();

            // A null result is skipped. Because the adapter is shared, UseSelectedAsName applies
            // in every column.
            var selectedBlock = (ISelectedAsDefaultDataAdapter)_model.GetSelectedBlockSeries();
            if (selectedBlock != null)
            {
                selectedBlock.UseSelectedAsName = true;
            }

            // The position in AvailableChartSeries is the column index. For example, 3 triangle
            // adapters and 4 extra adapters give 3 collections of 5 series each.
            foreach (var triangleAdapter in triangle.Where(a => a != null))
            {
                var columnSeries = new ChartSeriesCollection();

                // The triangle series is added first, so it is the first candidate
                // UpdateChartTitles checks for the column title.
                var selectionAdapter = new SeriesAsColumnsChartSeriesVM<IDataAdapter>(this, triangleAdapter);
                var selectionSeries = new AriusLineSeries { ViewModel = selectionAdapter };
                columnSeries.Add(selectionSeries);

                foreach (var adapter in adapters.Where(a => a != null))
                {
                    var avm = new SeriesAsColumnsChartSeriesVM<IDataAdapter>(this, adapter);
                    // Each column gets its own view model and series object over the same adapter.
                    // Only SelectedAsDefaultDataAdapter instances can be dragged.
                    var aseries = new AriusLineSeries { ViewModel = avm, EnableSeriesDragging = adapter is SelectedAsDefaultDataAdapter };

                    // The handler reads CurrentColumn when the drag ends, not when the series is
                    // created.
                    if (aseries.EnableSeriesDragging)
                    {
                        // The new value is the dragged position. For example, base 1.20 dragged
                        // to 1.25 stores 1.25 at row 0 of the current column.
                        aseries.DragEnd += (sender, args) => (adapter as ITDataAdapter<IExhibitModel, double>).SetValue(0, CurrentColumn, args.NewYValue);
                    }

                    columnSeries.Add(aseries);
                }

                AvailableChartSeries.Add(columnSeries);
            }
        }

        public override void UpdatePrimaryAxisRange()
        {
            if (Model.LabelsSource.Any())
            {
                // Pads half a unit on each side. For example, positions 1 to 10 give an axis from
                // 0.5 to 10.5.
                PrimaryAxisMax = Model.LabelsSource.Max(a => a.Position) + 0.5;
                PrimaryAxisMin = Model.LabelsSource.Min(a => a.Position) - 0.5;

                return;
            }

            // NaN is used when there are no labels.
            PrimaryAxisMax = double.NaN;
            PrimaryAxisMin = double.NaN;
        }

        public bool CanShowPrevColumn()
        {
            return CurrentColumn > 0;
        }

        public void ShowPrevColumn()
        {
            if (!CanShowPrevColumn())
                return;

            // The setter updates the model and commands before ShowColumn swaps the displayed
            // series.
            CurrentColumn--;
            ShowColumn(CurrentColumn);
        }

        public bool CanShowNextColumn()
        {
            return CurrentColumn < AvailableChartSeries.Count - 1;
        }

        public void ShowNextColumn()
        {
            if (!CanShowNextColumn())
                return;

            CurrentColumn++;
            ShowColumn(CurrentColumn);
        }

        public void SelectPrevSeries()
        {
            // Only visible series are used, ordered by the first value of each adapter. The list
            // is rebuilt on every call, so the stored index refers to the current ordering.
            var series =
                CurrentSeries
                    .OfType<IChartSeriesBaseVM<IDataAdapter>>()
                    .Where(a => a.Adapter.IsVisible)
                    .OrderBy(a => a.Adapter?.Values?.FirstOrDefault()?.GetValue())
                    .ToList();

            // Wraps: with 4 series, an index of 0 or -1 moves to 3.
            if (_selectedSeriesIndex < 1)
            {
                _selectedSeriesIndex = series.Count - 1;
            }
            else
            {
                _selectedSeriesIndex--;
            }

            // An empty list leaves the index at -1, so nothing is selected.
            if (_selectedSeriesIndex < 0 || _selectedSeriesIndex >= series.Count)
            {
                return;
            }

            series[_selectedSeriesIndex].IsSelected = true;
        }

        public void SelectNextSeries()
        {
            var series =
                CurrentSeries
                    .OfType<IChartSeriesBaseVM<IDataAdapter>>()
                    .Where(a => a.Adapter.IsVisible)
                    .OrderBy(a => a.Adapter?.Values?.FirstOrDefault()?.GetValue())
                    .ToList();

            // Wraps: with 4 series, index 3 moves to 0. A stale index past the end of a shorter
            // list also wraps to 0.
            if ((_selectedSeriesIndex + 1) > (series.Count - 1))
            {
                _selectedSeriesIndex = 0;
            }
            else
            {
                _selectedSeriesIndex++;
            }

            // An empty list makes the index 0, which is not less than Count 0, so the method
            // returns.
            if (_selectedSeriesIndex < 0 || _selectedSeriesIndex >= series.Count)
            {
                return;
            }

            series[_selectedSeriesIndex].IsSelected = true;
        }

        private void ShowColumn(int column)
        {
            if (AvailableChartSeries.Count == 0)
            {
                return;
            }

            // An empty chart returns early above, so this only rejects a bad index when columns
            // exist.
            if (column < 0 || column >= AvailableChartSeries.Count)
            {
                throw new IndexOutOfRangeException("Column index is not in the range of AvailableSeries");
            }

            // Replaces the displayed collection, then rebuilds the flat Series list from the same
            // column.
            ChartSeries = AvailableChartSeries[column];
            Series.Clear();
            Series.AddRange(CurrentSeries);
            UpdateChartTitles();
        }

        public override void UpdateChartTitles()
        {
            // Uses the adapter name of the first series implementing
            // ISeriesAsColumnsChartSeriesVM, or an empty string if there is none.
            ColumnTitle = Series.OfType<ISeriesAsColumnsChartSeriesVM<IDataAdapter>>().FirstOrDefault()?.Adapter.Name ?? string.Empty;
            ChartTitle = $"{Model.CatalogRefName} - {ColumnTitle}";
            // Prefers the short catalog name. For example, short name "GL" and column "12" give
            // "GL - 12", while ChartTitle keeps the full name.
            CompositeTitle = string.IsNullOrEmpty(Model.CatalogRefShortName)
                ? $"{Model.CatalogRefName} - {ColumnTitle}"
                : $"{Model.CatalogRefShortName} - {ColumnTitle}";
        }

        void ISupportReportErrorRequest.ReportErrorRequest(string content, string title)
        {
            // Wraps the text in a Notification and raises it on the request property, which a view
            // can bind to.
            ReportErrorRequest.Raise(new Prism.Interactivity.InteractionRequest.Notification { Content = content, Title = title });
        }
    }
}
