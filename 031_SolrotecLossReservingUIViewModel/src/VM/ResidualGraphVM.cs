using System.ComponentModel;
using System.Linq;
using Prism.Mvvm;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// The scatter series of a residual graph data set: its residuals plotted against the
    /// development, exposure and calendar period and against the predicted value. Each row of the
    /// data set's ResPlots1 is a point: development, exposure and calendar period, predicted value,
    /// residual before and residual after the hetero adjustment. The "After" state plots the
    /// residuals after the adjustment; any other state those before it. Points without a value
    /// are left out.
    /// </summary>
    public abstract class ResidualGraphVMBase<TData> : BindableBase
        where TData : class, ITableMetadata, INotifyPropertyChanged
    {
        private TData _data;
        private string _state;

        public TData Data
        {
            get { return _data; }
            set
            {
                if (_data != null)
                    _data.PropertyChanged -= OnDataChanged;
                _data = value;
                if (_data != null)
                    _data.PropertyChanged += OnDataChanged;
                OnPropertyChanged(nameof(Data));
                OnPropertyChanged(nameof(DevPeriods));
                Refresh();
            }
        }

        public string State
        {
            get { return _state; }
            set
            {
                if (SetProperty(ref _state, value))
                    Refresh();
            }
        }

        public GraphPointCollection ByDevPeriod { get; } = new GraphPointCollection();

        public GraphPointCollection ByExpPeriod { get; } = new GraphPointCollection();

        public GraphPointCollection ByPayPeriod { get; } = new GraphPointCollection();

        public GraphPointCollection ByPredicted { get; } = new GraphPointCollection();

        /// <summary>
        /// The development periods of the data set; none without a data set.
        /// </summary>
        public double[] DevPeriods => _data?.DevPeriods ?? new double[0];

        protected abstract double[,] GetResidualPlots(TData data);

        private void OnDataChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(DevPeriods));
            Refresh();
        }

        private void Refresh()
        {
            var plots = _data == null ? null : GetResidualPlots(_data);
            int residual = State == "After" ? 5 : 4;
            var rows = Enumerable.Range(0, plots?.GetLength(0) ?? 0)
                .Where(r => plots.GetLength(1) > residual && !double.IsNaN(plots[r, residual]))
                .ToList();

            GraphPointCollection[] series = { ByDevPeriod, ByExpPeriod, ByPayPeriod, ByPredicted };
            for (int column = 0; column < series.Length; column++)
            {
                series[column].Reset(rows.Where(r => !double.IsNaN(plots[r, column]))
                    .Select(r => new GraphPoint(plots[r, column], plots[r, residual])));
            }
        }
    }

    /// <summary>
    /// The residual graphs of the ODP bootstrap, Mack and Hayne models.
    /// </summary>
    public class ResidualGraphVM : ResidualGraphVMBase<IResidualGraphDataSet>
    {
        protected override double[,] GetResidualPlots(IResidualGraphDataSet data) => data.ResPlots1;
    }
}
