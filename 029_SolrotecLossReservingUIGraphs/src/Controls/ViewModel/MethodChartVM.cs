/*
 * Turns a method model's data adapters into chart view models and Syncfusion-based chart series,
 * and keeps them ordered, scaled and persisted. The constructor builds one series view model per
 * non-null adapter and then projects them into chart series sorted by chart type and then by each
 * adapter's Order. Stacked series can be moved up or down by swapping Order values with a
 * neighbour in StackingSeries, which rebuilds the chart series and saves settings through the
 * configuration service. UnlinkFromSources drops the model and service references.
 */
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.SyncfusionExt;
using Prism.Commands;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    internal class MethodChartVM : ChartBaseVM<IMethodModelSeriesProvider>, IMethodChartVM
    {
        #region Constructors

        [Import]
        private IChartConfigurationService _configurationService;
        private IMethodModelSeriesProvider _model;
        private readonly DelegateCommand<IMethodChartSeriesVM<IDataAdapter>> _moveUpCommand;
        private readonly DelegateCommand<IMethodChartSeriesVM<IDataAdapter>> _moveDownCommand;
        private readonly DelegateCommand _updateStakingContextMenuCommand;

        public MethodChartVM(IGraphControlVM graph, IMethodModelSeriesProvider model) : base(graph, model)
        {
            Type = "Method";
            _model = model;
            // Resolved from the service locator at construction; MoveUp and MoveDown need it to
            // save settings.
            _configurationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IChartConfigurationService>();

            // The base constructor has already received the model by this point, so a null model
            // is only rejected here.
            if (_model == null)
            {
                throw new ArgumentException("Input model should be typeof(IMethodModelSeriesProvider)");
            }

            _moveUpCommand = new DelegateCommand<IMethodChartSeriesVM<IDataAdapter>>(MoveUp, CanMoveUp);
            _moveDownCommand = new DelegateCommand<IMethodChartSeriesVM<IDataAdapter>>(MoveDown, CanMoveDown);
            _updateStakingContextMenuCommand = new DelegateCommand(UpdateStakingContextMenu);

            // The series must exist before the axis range and titles are computed from the model.
            CreateChartSeries();
            UpdatePrimaryAxisRange();
            UpdateChartTitles();
        }

        #endregion

        /// <inheritdoc />
        protected override void UnlinkFromSources()
        {
            base.UnlinkFromSources();
            // Once these are cleared, CreateChartSeries and the move commands must not run, since
            // they dereference both.
            _configurationService = null;
            _model = null;
        }

        #region Commands

        public ICommand MoveUpCommand => _moveUpCommand;

        public ICommand MoveDownCommand => _moveDownCommand;

        public ICommand UpdateStakingContextMenuCommand => _updateStakingContextMenuCommand;

        #endregion

        /// <summary>
        /// Recomputed on every access: only visible stacked series, ascending by Order. Each read
        /// yields a new list, so indexes taken from one read are applied to a fresh list.
        /// </summary>
        public IList<IMethodChartSeriesVM<IDataAdapter>> StackingSeries => Series
          .OfType<IMethodChartSeriesVM<IDataAdapter>>()
          .Where(a => a.Adapter.ChartType == ChartType.Stacked && a.Adapter.IsVisible)
          .OrderBy(a => a.Adapter.Order)
          .ToList();

        /// <inheritdoc />
        public override void UpdatePrimaryAxisRange()
        {
            if (Model.LabelsSource.Any())
            {
                // Half a unit of padding on each side; label positions 1 to 5 give an axis range
                // of 0.5 to 5.5.
                PrimaryAxisMax = Model.LabelsSource.Max(a => a.Position) + 0.5;
                PrimaryAxisMin = Model.LabelsSource.Min(a => a.Position) - 0.5;
            }
            else
            {
                // With no labels, both bounds are set to NaN.
                PrimaryAxisMax = Double.NaN;
                PrimaryAxisMin = Double.NaN;
            }
        }

        /// <inheritdoc />
        public sealed override void CreateChartSeries()
        {
            Series.Clear();

            // A null adapter list returns before CreateOrderedChartSeries, leaving Series empty
            // but ChartSeries as it was.
            var modelAdapters = _model.GetMethodModelAdapters();

            if (modelAdapters == null) return;

            foreach (var dataAdapter in modelAdapters.Where(a => a != null))
            {
                var chartSeriesVm = new MethodChartSeriesVM<IDataAdapter>(this, dataAdapter);
                Series.Add(chartSeriesVm);
            }

            CreateOrderedChartSeries();
        }

        public void CreateOrderedChartSeries()
        {
            var chartVmSeriesQuery = Series.Cast<IMethodChartSeriesVM<IDataAdapter>>();

            // A new collection is filled and assigned below instead of adding to the existing one.
            ChartSeries.Clear();

            var series = new ChartSeriesCollection();

            // Stacked series come first, then column, then line, with ties broken by adapter
            // Order; any other chart type sorts last and gets no series from the switch.
            foreach (var chartSeriesVm in chartVmSeriesQuery.Where(a => a != null).OrderBy(a => GetChartTypeOrder(a.Adapter.ChartType)).ThenBy(a => a.Adapter.Order))
            {
                var chartType = chartSeriesVm.Adapter.ChartType;

                switch (chartType)
                {
                    case ChartType.Line:
                        var lineSeries = new AriusFastLineSeries();
                        // Each chart series binds to its series view model, which supplies its
                        // data and appearance.
                        lineSeries.SetBinding(AriusFastLineSeries.ViewModelProperty, new Binding { Source = chartSeriesVm });
                        series.Add(lineSeries);
                        break;

                    case ChartType.Column:
                        var columnSeries = new AriusColumnSeries();
                        columnSeries.SetBinding(AriusColumnSeries.ViewModelProperty, new Binding { Source = chartSeriesVm });
                        series.Add(columnSeries);
                        break;

                    case ChartType.Stacked:
                        var stakingSeries = new AriusStackingColumnSeries();
                        stakingSeries.SetBinding(AriusStackingColumnSeries.ViewModelProperty, new Binding { Source = chartSeriesVm });
                        series.Add(stakingSeries);
                        break;
                }
            }
            ChartSeries = series;
            GetPaletteSource();
        }

        /// <summary>
        /// Ranks chart types for the sort in CreateOrderedChartSeries; unknown types get
        /// Int32.MaxValue.
        /// </summary>
        private int GetChartTypeOrder(ChartType chartType)
        {
            switch (chartType)
            {
                case ChartType.Stacked:
                    return 0;

                case ChartType.Column:
                    return 1;

                case ChartType.Line:
                    return 2;

                default:
                    return Int32.MaxValue;
            }
        }

        public bool CanMoveUp(IMethodChartSeriesVM<IDataAdapter> chartSeries)
        {
            // Moving up means toward a higher Order, so only the last entry of StackingSeries is
            // refused.
            return StackingSeries.IndexOf(chartSeries) < StackingSeries.Count - 1;
        }

        public void MoveUp(IMethodChartSeriesVM<IDataAdapter> chartSeries)
        {
            if (!CanMoveUp(chartSeries)) return;

            // The index of the next series, whose Order is swapped with this one's.
            var indexAfter = StackingSeries.IndexOf(chartSeries) + 1;

            // Swap Orders with the next entry: with Orders 1, 3, 7 and this series at 3, it takes
            // 7 and the next series takes 3.
            var order = StackingSeries[indexAfter].Adapter.Order;
            StackingSeries[indexAfter].Adapter.Order = chartSeries.Adapter.Order;
            chartSeries.Adapter.Order = order;

            // Rebuilds the chart series so the new Order values take effect before the settings
            // are saved.
            CreateOrderedChartSeries();

            using (var config = _configurationService.GetSettingsProvider(_model))
            {
                config.SaveSettings(false);
            }
        }

        public bool CanMoveDown(IMethodChartSeriesVM<IDataAdapter> chartSeries)
        {
            // The first entry, and any series not in StackingSeries (index -1), cannot move down.
            return StackingSeries.IndexOf(chartSeries) > 0;
        }

        public void MoveDown(IMethodChartSeriesVM<IDataAdapter> chartSeries)
        {
            if (!CanMoveDown(chartSeries)) return;

            var indexBefore = StackingSeries.IndexOf(chartSeries) - 1;

            // Swap Orders with the previous entry: with Orders 1, 3, 7 and this series at 3, it
            // takes 1 and the previous series takes 3.
            var order = StackingSeries[indexBefore].Adapter.Order;
            StackingSeries[indexBefore].Adapter.Order = chartSeries.Adapter.Order;
            chartSeries.Adapter.Order = order;

            CreateOrderedChartSeries();

            using (var config = _configurationService.GetSettingsProvider(_model))
            {
                config.SaveSettings(false);
            }
        }

        /// <summary>
        /// CanMoveUp and CanMoveDown depend on StackingSeries, which the commands do not watch, so
        /// the view must call this to re-evaluate them.
        /// </summary>
        public void UpdateStakingContextMenu()
        {
            _moveUpCommand.RaiseCanExecuteChanged();
            _moveDownCommand.RaiseCanExecuteChanged();
        }

        public override IPaletteSource GetPaletteSource()
        {
            // Builds the palette from the model's display settings; the callback raises a change
            // notification for "Palette".
            return new Classes.PaletteSourceDynamic(Model.DisplaySettings.Pallete, this, () => OnPropertyChanged("Palette"));
        }
    }
}
