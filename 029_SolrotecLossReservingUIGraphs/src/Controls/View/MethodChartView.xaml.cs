/*
 * Code-behind for a WPF user control; construction only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class MethodChartView : UserControl
	{
		#region Constructors

		public MethodChartView()
		{ 
			InitializeComponent();
		}

		#endregion
	}
}
