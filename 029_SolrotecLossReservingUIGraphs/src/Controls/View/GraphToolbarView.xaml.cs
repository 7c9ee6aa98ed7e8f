using System.Windows;
using System.Windows.Controls;
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	/// <summary>
	/// The toolbar of a graph. It shows the settings and style manager requests of its toolbar view
	/// model as modal dialogs; the source table request is answered where graphs are opened
	/// (032's TableTokenSupport opens the table).
	/// </summary>
	internal partial class GraphToolbarView : UserControl
	{
		private IGraphToolbar _toolbar;

		public GraphToolbarView()
		{
			InitializeComponent();
			DataContextChanged += (sender, args) => Attach(args.NewValue as IGraphToolbar);
		}

		private void Attach(IGraphToolbar toolbar)
		{
			if (_toolbar != null)
			{
				_toolbar.OpenSettingsRequest.Raised -= ShowConfirmation;
				_toolbar.OpenStyleManagerRequest.Raised -= ShowConfirmation;
			}
			_toolbar = toolbar;
			if (_toolbar != null)
			{
				_toolbar.OpenSettingsRequest.Raised += ShowConfirmation;
				_toolbar.OpenStyleManagerRequest.Raised += ShowConfirmation;
			}
		}

		private void ShowConfirmation(object sender, InteractionRequestedEventArgs args)
		{
			var confirmation = (Confirmation)args.Context;
			var window = new Window
			{
				Title = confirmation.Title,
				Content = new ConfirmationView { DataContext = confirmation },
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Owner = Window.GetWindow(this)
			};
			window.ShowDialog();
			args.Callback();
		}
	}
}
