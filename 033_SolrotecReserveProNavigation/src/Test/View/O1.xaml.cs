/*
 * Two views, O1 and O2, each exported as one shared instance for the "NavigationBarX" region. Both
 * take an IO1VM through MEF and make it their DataContext, so their XAML bindings read from it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Solrotec.ReservePro.Navigation.Test.ViewModelInterface;
using Solrotec.Prism;

namespace Solrotec.ReservePro.Navigation.Test.View
{
	/// <summary>
	/// Interaction logic for O1.xaml
	/// </summary>
	[ViewExport(RegionName = "NavigationBarX")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class O1 : UserControl
	{
		[ImportingConstructor]
		public O1(IO1VM viewModel) {
			InitializeComponent();
			ViewModel = viewModel;
		}

		/// <summary>
		/// This fixed title is the text shown by any control that displays the view as a plain
		/// object.
		/// </summary>
		public override string ToString() {
			return "O1 Title";
		}

		internal IO1VM ViewModel { get { return (IO1VM) DataContext; } private set { DataContext = value; } }
	}

	[ViewExport(RegionName = "NavigationBarX")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class O2 : UserControl
	{
		[ImportingConstructor]
		public O2(IO1VM viewModel) {
			InitializeComponent();
			ViewModel = viewModel;
		}

		public override string ToString() {
			return "O2 Title";
		}

		internal IO1VM ViewModel { get { return (IO1VM) DataContext; } private set { DataContext = value; } }
	}
}
