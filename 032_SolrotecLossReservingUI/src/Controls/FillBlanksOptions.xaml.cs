/*
 * Code-behind for a user control that MEF exports under the contract name "FillBlanksOptions",
 * creating a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
	[Export("FillBlanksOptions", typeof (UserControl))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class FillBlanksOptions : UserControl
	{
		public FillBlanksOptions()
		{
			this.InitializeComponent();
		}

		#region Event Handler

		#endregion

	}
}
