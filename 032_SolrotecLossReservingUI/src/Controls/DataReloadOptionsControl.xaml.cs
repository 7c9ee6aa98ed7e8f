/*
 * Code-behind for a user control that does nothing beyond loading its XAML markup in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
	/// <summary>
	/// Interaction logic for DataReloadOptionsControl.xaml
	/// </summary>
	public partial class DataReloadOptionsControl : UserControl
	{
		public DataReloadOptionsControl()
		{
			this.InitializeComponent();
		}

		#region Event Handler

		#endregion

	}
}
