using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Dialogs.Structure
{
  /// <summary>
  /// Report structure change dialog.
  /// </summary>
  [Export("CompressColumnsDialog", typeof(UserControl))]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
  public partial class CompressColumns : UserControl
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public CompressColumns()
    {
      // Exported to MEF under the contract name CompressColumnsDialog; NonShared gives every
      // import its own instance.
      InitializeComponent();
    }
  }
}
