/*
 * Loads the XAML of the view ChartBaseView shows for a series-as-rows chart.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class SeriesAsRowsChartView : UserControl
	{
		public SeriesAsRowsChartView()
		{
			InitializeComponent();
		}
	}
}
