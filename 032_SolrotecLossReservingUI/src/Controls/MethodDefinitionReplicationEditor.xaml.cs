using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
	/// <summary>
	/// Interaction logic for MethodDefinitionReplicationEditor.xaml
	/// </summary>
	public partial class MethodDefinitionReplicationEditor : UserControl
	{
		/// <summary>
		/// Not exported to MEF, so it is created directly or from XAML.
		/// </summary>
		public MethodDefinitionReplicationEditor()
		{
			InitializeComponent();
		}
	}
}
