using System;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Dialogs
{
  /// <summary>
  /// The credentials dialog
  /// </summary>
  public partial class CredentialsDialog : UserControl
  {
    /// <summary>
    /// GetCredentials returns the user name as Item1 and the password as plain text as Item2.
    /// </summary>
    public CredentialsDialog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Get the named credentials 
    /// </summary>
    public Tuple<string, string> GetCredentials() => Tuple.Create(Username.Text, Password.Password);
  }
}
