/*
 * Loads the XAML of the view ChartBaseView shows for a series-as-columns chart.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class SeriesAsColumnsChartView : UserControl
	{
		public SeriesAsColumnsChartView()
		{
			InitializeComponent();
		}
	}
}
