/*
 * View model for one series in a chart: it carries an adapter and a source index, and it keeps its
 * own selected and highlighted flags in step with the owning chart, where setting either flag to
 * true makes this series the chart's single selected or highlighted one. Commands wrap the same
 * setters for binding.
 */
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel
{
    internal class ChartSeriesBaseVM<TAdapter> : NotifiableBase, IChartSeriesBaseVM<TAdapter>

    {
        private bool _isSelected;
        private bool _isHighlighted;
        private int _sourceIndex;
        private IChartBaseVM _chartVm;
        private TAdapter _adapter;
        private readonly DelegateCommand<bool?> _setHighlightedCommand;
        private readonly DelegateCommand _setSelectedCommand;

        #region public properties

        public bool IsSelected {
            get { return _isSelected; }
            // The SetProperty result is ignored, so setting true always makes this series the
            // chart's selection again. Setting false only clears the local flag and leaves the
            // chart's SelectedSeries as it is.
            set {
                SetProperty(ref _isSelected, value);
                if (ChartVm != null && _isSelected)
                {
                    // The chart's setter then clears IsSelected on every other series.
                    ChartVm.SelectedSeries = this;
                }
            }
        }

        public bool IsHighlighted {
            get { return _isHighlighted; }
            set {
                SetProperty(ref _isHighlighted, value);
                if (ChartVm != null && _isHighlighted)
                {
                    ChartVm.HighlightedSeries = this;
                }
            }
        }

        public int SourceIndex {
            get { return _sourceIndex; }
            set { SetProperty(ref _sourceIndex, value); }
        }

        public IChartBaseVM ChartVm {
            get { return _chartVm; }
            set { SetProperty(ref _chartVm, value); }
        }

        public TAdapter Adapter {
            get { return _adapter; }
            set { SetProperty(ref _adapter, value); }
        }

        #endregion

        #region public commands

        public ICommand SetHighlightedCommand => _setHighlightedCommand;
        public ICommand SetSelectedCommand => _setSelectedCommand;

        #endregion

        #region public functions

        public ChartSeriesBaseVM(IChartBaseVM chartVm, TAdapter adapter)
        {
            ChartVm = chartVm;
            Adapter = adapter;
            _setHighlightedCommand = new DelegateCommand<bool?>(SetHighlighted);
            _setSelectedCommand = new DelegateCommand(SetSelected);
        }

        /// <summary>
        /// A null parameter is ignored and leaves the highlight as it is; true or false is applied
        /// through IsHighlighted.
        /// </summary>
        public void SetHighlighted(bool? selected)
        {
            if (selected != null)
            {
                IsHighlighted = selected.Value;
            }
        }

        public void SetSelected() => IsSelected = true;

        #endregion

        #region Unlink

        private void UnlinkFromSources()
        {
            _adapter = default(TAdapter);
        }

        #endregion
    }
}
