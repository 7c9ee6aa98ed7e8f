/*
 * Code-behind for a WPF user control that MEF exports as a UserControl under the contract name
 * "ChartOptions", creating a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	[Export("ChartOptions", typeof (UserControl))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal partial class ChartOptionsView : UserControl
	{
		#region Constructors

		public ChartOptionsView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
