/*
 * Loads the XAML of the content shown in the toolbar's settings and style dialogs.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	internal partial class ConfirmationView : UserControl
	{
		public ConfirmationView()
		{
			InitializeComponent();
		}
	}
}
