/*
 * Loads the XAML of the view ChartBaseView shows for an input chart.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class InputChartView : UserControl
	{
		public InputChartView()
		{
			InitializeComponent();
		}
	}
}
