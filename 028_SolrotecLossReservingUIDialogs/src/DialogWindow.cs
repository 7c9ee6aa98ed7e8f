using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Dialogs
{
  /// <summary>
  /// Generic dialog box.
  /// </summary>
  public partial class DialogWindow : Window
  {
    /// <summary>
    /// The content to host in this dialog window.
    /// </summary>
    public object DialogContent
    {
      get => _dialogContent.Content;

      set => _dialogContent.Content = value;
    }


    /// <summary>
    /// Default constructor
    /// </summary>
    public DialogWindow()
    {
      InitializeComponent();
    }


    /// <summary>
    /// Depth-first walk of the logical tree; the first control with a validation error gets
    /// keyboard focus and ends the search. Only bound controls with validation rules report errors.
    /// </summary>
    private bool IsValid(DependencyObject node)
    {
      // Check if dependency object was passed
      if (node != null)
      {
        // Check if dependency object is valid.
        // NOTE: Validation.GetHasError works for controls that have validation rules attached 
        bool isControlValid = !Validation.GetHasError(node);

        if (!isControlValid)
        {
          // If control is not valid and has an element, set the focus 
          if (node is IInputElement)
            Keyboard.Focus((IInputElement)node);

          return false;
        }
      }

      // If this dependency object is valid, check all child dependency objects
      foreach (object subnode in LogicalTreeHelper.GetChildren(node))
      {
        // If a child dependency object is invalid, return false immediately, 
        // otherwise keep checking
        if (subnode is DependencyObject && !IsValid((DependencyObject)subnode))
          return false;
      }

      // All dependency objects are valid
      return true;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      // The dialog stays open, focused on the invalid control, until every control passes.
      if (IsValid(this))
        this.DialogResult = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes a window shown with ShowDialog.
      this.DialogResult = false;
    }
  }
}
