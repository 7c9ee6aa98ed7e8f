using System.Windows.Controls;
using System.Windows.Input;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Controls.Grid
{
    /// <summary>
    /// Cell model of the "CheckBox" cells of the data grids: a yes/no value that Space toggles
    /// while the cell is current (unless the cell is read-only).
    /// </summary>
    public class CheckBoxCellModel : GridCellModel<CheckBoxCellRenderer>
    {
    }

    /// <summary>
    /// Renderer of a check box cell: its editor is a check box whose state is the cell's value.
    /// </summary>
    public class CheckBoxCellRenderer : GridVirtualizingCellRenderer<CheckBox>
    {
        protected override void OnWireUIElement(CheckBox uiElement)
        {
            base.OnWireUIElement(uiElement);
            uiElement.IsThreeState = CurrentStyle.IsThreeState;
            uiElement.IsChecked = ControlValue as bool?;
            uiElement.Click += CheckBox_Click;
        }

        protected override void OnUnwireUIElement(CheckBox uiElement)
        {
            base.OnUnwireUIElement(uiElement);
            uiElement.Click -= CheckBox_Click;
        }

        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ControlValue = ((CheckBox)sender).IsChecked;
        }

        protected override bool ShouldGridTryToHandlePreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space && CurrentStyle != null && !CurrentStyle.ReadOnly)
            {
                bool isChecked = ControlValue is bool b && b;
                ControlValue = !isChecked;
                CurrentCell.ConfirmChanges();
                e.Handled = true;
                return false;
            }
            return base.ShouldGridTryToHandlePreviewKeyDown(e);
        }
    }
}
