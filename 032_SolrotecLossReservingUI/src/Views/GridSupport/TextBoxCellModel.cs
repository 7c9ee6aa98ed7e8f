/*
 * A grid cell model that gives its smart-cell manager to every TextBoxRenderer it creates.
 */
using System.Windows;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views.GridSupport
{
    class TextBoxCellModel : GridCellModel<TextBoxRenderer>
    {
        private readonly ISmartCellManager cellManager;

        public TextBoxCellModel(ISmartCellManager cellManager)
        {
            this.cellManager = cellManager;
        }

        public override IGridCellRenderer CreateRenderer()
        {
            // The base class creates the renderer, and the manager is attached before it is
            // returned.
            var renderer = (TextBoxRenderer)base.CreateRenderer();
            renderer.CellManager = this.cellManager;
            return renderer;
        }
    }
}
