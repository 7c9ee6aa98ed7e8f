/*
 * Code-behind for a user control that MEF exports under the contract name "ExhibitFactorLimits",
 * creating a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
	[Export("ExhibitFactorLimits", typeof (UserControl))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ExhibitFactorLimits : UserControl
	{
		public ExhibitFactorLimits()
		{
			this.InitializeComponent();
		}

		#region Event Handler

		#endregion

	}
}
