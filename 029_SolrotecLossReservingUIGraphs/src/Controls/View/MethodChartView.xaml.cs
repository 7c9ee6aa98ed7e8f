using System.ComponentModel;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Graphs.Controls.ViewModel;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class MethodChartView : UserControl
	{
		private INotifyPropertyChanged _chart;

		#region Constructors

		/// <summary>
		/// Move up and Move down act on the chart's SelectedSeries, the series picked in the
		/// legend. Their commands are asked again when the pick or the drawn series change, which
		/// a new command parameter alone does not do. The chart is watched while the view is
		/// loaded, so its bindings (the parameter) are updated before the commands are asked.
		/// </summary>
		public MethodChartView()
		{ 
			InitializeComponent();
			Loaded += (sender, args) => Watch(DataContext as INotifyPropertyChanged);
			Unloaded += (sender, args) => Watch(null);
		}

		#endregion

		private void Watch(INotifyPropertyChanged chart)
		{
			if (_chart != null)
				_chart.PropertyChanged -= RequeryMoves;
			_chart = chart;
			if (_chart != null)
				_chart.PropertyChanged += RequeryMoves;
		}

		private static void RequeryMoves(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(MethodChartVM.SelectedSeries) || args.PropertyName == nameof(MethodChartVM.ChartSeries))
				(sender as MethodChartVM)?.UpdateStakingContextMenu();
		}
	}
}
