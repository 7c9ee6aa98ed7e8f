using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
	/// <summary>
	/// Interaction logic for ObjectDefinitionReplicationEditor.xaml
	/// </summary>
	public partial class ObjectDefinitionReplicationEditor : UserControl
	{
		/// <summary>
		/// Not exported to MEF, so it is created directly or from XAML.
		/// </summary>
		public ObjectDefinitionReplicationEditor()
		{
			InitializeComponent();
		}
	}
}
