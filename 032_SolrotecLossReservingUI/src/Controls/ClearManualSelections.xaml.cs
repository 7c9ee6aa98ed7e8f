/*
 * Code-behind for a user control that MEF exports as a UserControl under the contract name
 * "ClearManualSelections", creating a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
	[Export("ClearManualSelections", typeof (UserControl))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ClearManualSelections : UserControl
	{
		public ClearManualSelections()
		{
			// Builds the element tree from the XAML markup.
			this.InitializeComponent();
		}

		#region Event Handler

		private void SegmentsColumnHeaderClicked(object sender, RoutedEventArgs e)
		{
		}

		#endregion

	}
}
