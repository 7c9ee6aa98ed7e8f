/*
 * Exports this user control to MEF under the contract name "RemovePeriodsDialog"; the NonShared
 * policy makes each import get a new instance.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Dialogs.Structure
{
	/// <summary>
	/// Interaction logic for RemovePeriods.xaml
	/// </summary>
	[Export("RemovePeriodsDialog", typeof(UserControl)), PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class RemovePeriods : UserControl
	{

		public RemovePeriods()
		{
			// Loads the XAML markup for this control; its named elements are not set until this
			// call returns.
			InitializeComponent();
		}
	}
}
