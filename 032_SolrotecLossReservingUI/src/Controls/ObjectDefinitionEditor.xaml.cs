/*
 * Opens a modal formula editor dialog over the expression field's data context, parented to the
 * nearest ancestor Window. When that context implements IEditableObject, the dialog runs inside an
 * edit transaction that is committed or cancelled according to the dialog result.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Interaction logic for ObjectDefinitionEditor
    /// </summary>
    public partial class ObjectDefinitionEditor : UserControl
    {
        #region Construction

        public ObjectDefinitionEditor()
        {
            InitializeComponent();
        }

        #endregion Construction

        #region Methods

        private void StartFormulaEditor(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled stops it bubbling to handlers on ancestor elements.
            e.Handled = true;
            FormulaEditor editor = new FormulaEditor();
            var dataContext = ExpressionField.DataContext;
            IEditableObject asEditable = dataContext as IEditableObject;
            // Contexts that do not implement IEditableObject take the dialog's edits directly,
            // with no BeginEdit, EndEdit or CancelEdit calls.
            if (asEditable != null)
            {
                asEditable.BeginEdit();
            }

            AriusDialog dialog = new AriusDialog(false)
            {
                Content = editor,
                Title = "Formula Editor",
                DataContext = dataContext,
                MinWidth = 950,
                MinHeight = 500,
                Owner = MyVisualTreeHelper.FindAncestor<Window>(this)
            };

            var res = dialog.ShowDialog();

            dialog.DataContext = null;

            if (asEditable != null)
            {
                // ShowDialog returns a nullable bool, so both null and false lead to CancelEdit;
                // only an explicit true commits.
                if (res == true)
                {
                    asEditable.EndEdit();
                }
                else
                {
                    asEditable.CancelEdit();
                }
            }
        }

        #endregion Methods
    }
}
