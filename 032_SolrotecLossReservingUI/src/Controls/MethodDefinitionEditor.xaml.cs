/*
 * Code-behind for a method definition editor. The formula editor opens as a modal dialog on the
 * expression field's DataContext, and edits made there are committed or rolled back through
 * IEditableObject depending on how the dialog closes. Typing in the expression box, or clicking
 * the basis control, refreshes the column definitions grid through the MethodDefinitionVM or the
 * grid control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Interaction logic for MethodDefinitionEditor.xaml
    /// </summary>
    public partial class MethodDefinitionEditor : UserControl
    {
        public MethodDefinitionEditor()
        {
            this.InitializeComponent();
            // The grid control exists only after InitializeComponent has built the XAML tree, so
            // it is set up here.
            this.ColumnDefinitionTableControl.InitGrid();
        }

        private void StartFormulaEditor(object sender, RoutedEventArgs e)
        {
            // Marks the event handled so it stops routing to handlers further up the tree.
            e.Handled = true;

            var formulaEditor = new FormulaEditor();
            var vm = this.ExpressionField.DataContext;

            var editableObject = vm as System.ComponentModel.IEditableObject;
            // Edit mode is started before the dialog opens, so that CancelEdit can return the
            // object to its state at this point.
            editableObject?.BeginEdit();

            var dialog = new AriusDialog(false)
            {
                Content = formulaEditor,
                Title = "Formula Editor",
                DataContext = vm,
                MinWidth = 950,
                MinHeight = 500,
                Owner = MyVisualTreeHelper.FindAncestor<Window>(this)
            };

            var result = dialog.ShowDialog();
            dialog.DataContext = null; // cleanup

            if (editableObject != null)
            {
                // ShowDialog returns a nullable bool, and null counts as false, so any close other
                // than an explicit true result cancels the edit.
                if (result.GetValueOrDefault())
                {
                    editableObject.EndEdit();
                }
                else
                {
                    editableObject.CancelEdit();
                }
            }
        }

        private void ExpressionTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(this.DataContext is MethodDefinitionVM vm)) { return; }

            vm.UpdateColumnDefinitionsGridForColumn();
        }

        private void Basis_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is MethodDefinitionVM vm)) { return; }

            /*
             *  Get the selected index from the column number definitions and add 1
             */
            this.ColumnDefinitionTableControl.UpdateGrid(vm.SelectedColumnIndex + 1, true);
        }
    }
}
