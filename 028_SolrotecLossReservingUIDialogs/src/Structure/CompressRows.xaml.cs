using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Dialogs.Structure
{
  /// <summary>
  /// Report structure change dialog.
  /// </summary>
  [Export("CompressRowsDialog", typeof(UserControl))]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
  public partial class CompressRows : UserControl
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public CompressRows()
    {
      // Exported to MEF as CompressRowsDialog; NonShared gives every import its own instance.
      InitializeComponent();
    }
  }
}
