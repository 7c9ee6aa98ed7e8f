/*
 * Code-behind for a WPF user control whose constructor just builds its XAML-declared content.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class RatioToUltimateChartView: UserControl
	{
		#region Constructors

		public RatioToUltimateChartView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
