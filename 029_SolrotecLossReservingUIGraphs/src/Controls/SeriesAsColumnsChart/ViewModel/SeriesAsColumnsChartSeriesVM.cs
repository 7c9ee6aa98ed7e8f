/*
 * Provides the view model for one series in a columns chart, wrapping an adapter and acting on the
 * chart's current column. Its commands mark that column as a default or remove it for data
 * adapters, and exclude a triangle cell from statistics. The chart's CurrentColumn must already be
 * set when a command runs. UpdateContextMenu makes bound menu items re-query whether the default
 * commands are enabled.
 */
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.Graphs.Controls.SeriesAsColumnsChart.ViewModel
{
    internal class SeriesAsColumnsChartSeriesVM<TAdapter> : ChartSeriesBaseVM<TAdapter>, ISeriesAsColumnsChartSeriesVM<TAdapter>
    {
        private bool _showDataPoints;
        public bool ShowDataPoints
        {
            get => _showDataPoints;
            set => SetProperty(ref _showDataPoints, value);
        }

        private readonly DelegateCommand _setAsDefaultCommand;
        public ICommand SetAsDefaultCommand => _setAsDefaultCommand;

        private readonly DelegateCommand _removeAsDefaultCommand;
        public ICommand RemoveAsDefaultCommand => _removeAsDefaultCommand;
        
        private readonly DelegateCommand _updateContextMenuCommand;
        public ICommand UpdateContextMenuCommand => _updateContextMenuCommand;

        private readonly DelegateCommand<int?> _excludeFromStatisticsCommand;
        public ICommand ExcludeFromStatisticsCommand => _excludeFromStatisticsCommand;

        private readonly ISeriesAsColumnsChartVM _chartVm;

        public SeriesAsColumnsChartSeriesVM(ISeriesAsColumnsChartVM chartVm, TAdapter adapter) : base(chartVm, adapter)
        {
            _chartVm = chartVm;
            // Data points are shown only for triangle adapters, and this is decided once, at
            // construction.
            ShowDataPoints = adapter is IExhibitTriangleModelAdapter;

            _setAsDefaultCommand = new DelegateCommand(SetAsDefault, CanSetAsDefault);
            _removeAsDefaultCommand = new DelegateCommand(RemoveAsDefault, CanRemoveAsDefault);
            // This command has no can-execute check, so the menu can always call it to refresh the
            // other two commands.
            _updateContextMenuCommand = new DelegateCommand(UpdateContextMenu);
            _excludeFromStatisticsCommand = new DelegateCommand<int?>(ExcludeFromStatistics);
        }

        /// <summary>
        /// Enabled only for a data adapter that allows defaults, does not have all cells selected,
        /// and is not itself a SelectedAsDefaultDataAdapter.
        /// </summary>
        public bool CanSetAsDefault()
        {
            var data = Adapter as IExhibitDataModelAdapter;
            return data != null && data.CanSetDefaults && !(data.AllCellsSelected) && !(data is SelectedAsDefaultDataAdapter);
        }

        public void SetAsDefault()
        {
            (Adapter as IExhibitDataModelAdapter)?.SetIsDefault(_chartVm.CurrentColumn, true);
        }

        public bool CanRemoveAsDefault()
        {
            // Adapters that are not data adapters give null, which becomes false, so removal is
            // offered only when all cells are selected.
            return (Adapter as IExhibitDataModelAdapter)?.AllCellsSelected ?? false;
        }


        public void RemoveAsDefault()
        {
            (Adapter as IExhibitDataModelAdapter)?.SetIsDefault(_chartVm.CurrentColumn, false);
        }

        public void UpdateContextMenu()
        {
            // DelegateCommand does not re-check its enabled state on its own, so raising this
            // makes bound items call CanSetAsDefault and CanRemoveAsDefault again.
            _setAsDefaultCommand.RaiseCanExecuteChanged();
            _removeAsDefaultCommand.RaiseCanExecuteChanged();
        }

        public void ExcludeFromStatistics(int? pointIndex)
        {
            // Does nothing for a non-triangle adapter or a null point index.
            if (!(Adapter is IExhibitTriangleModelAdapter triangleAdapter)
                || pointIndex == null)
                return;
            var index = (int) pointIndex;
            // The point index selects a cell from the adapter's Values, and that cell's Column,
            // paired with the chart's current column, names what is excluded.
            var cell = triangleAdapter.Values[index];
            // When exclusion is refused, the error is reported only if the chart view model
            // supports error requests; otherwise nothing visible happens.
            if (triangleAdapter.CanExclude(_chartVm.CurrentColumn, cell.Column))
                triangleAdapter.SetExcluded(_chartVm.CurrentColumn, cell.Column, true);
            else
                (_chartVm as ISupportReportErrorRequest)?.ReportErrorRequest("Cannot exclude a smoothed factor.");
        }
    }
}
