using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for CompilationOptionsDialog.xaml
	/// </summary>
	public partial class CompilationOptionsDialog
	{
		/// <summary>Initializes a new instance of the <see cref="CompilationOptionsDialog"/> class.</summary>
		public CompilationOptionsDialog()
		{
			InitializeComponent();
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes the window and makes ShowDialog return true; Cancel
			// relies on IsCancel and needs no handler.
			this.DialogResult = true;
		}
	}
}
