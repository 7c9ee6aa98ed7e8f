/*
 * Content-only control exported to MEF under a contract name as a UserControl, with a new instance
 * for each import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Dialogs.Structure
{
  /// <summary>
  /// Report structure change dialog.
  /// </summary>
  [Export("AppendNewEvalDialog", typeof(UserControl))]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
  public partial class AppendNewEvaluationPeriod : UserControl
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AppendNewEvaluationPeriod()
    {
      // Builds the layout defined in the control's markup.
      InitializeComponent();
    }
  }
}
