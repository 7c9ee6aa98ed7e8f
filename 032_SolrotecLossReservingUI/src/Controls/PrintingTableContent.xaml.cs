using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// The printed form of a table: its grid, filled by the printing behaviour from the table
    /// template. Built with the Views assembly, whose behaviour it names.
    /// </summary>
    public partial class PrintingTableContent : DockPanel
    {
        public PrintingTableContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null template is ignored, so the grid keeps any template it already has.
        /// </summary>
        public void SetTemplate(TableTemplate tableTemplate)
        {
            if (tableTemplate != null)
            {
                PrintingBehavior.TableTemplate = tableTemplate;
            }
        }

        /// <summary>
        /// The grid to print.
        /// </summary>
        public FrameworkElement GetGrid()
        {
            return GridControl;
        }

        /// <summary>
        /// Detaches the printing behaviour from the grid; call once.
        /// </summary>
        public void Dispose()
        {
            PrintingBehavior.Detach();
            PrintingBehavior = null;
        }
    }
}
