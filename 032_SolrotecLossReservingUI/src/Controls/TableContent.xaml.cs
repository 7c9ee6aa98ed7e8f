/*
 * Code-behind for the table DockPanel; SetTemplate hands a template to GridBehavior and ignores
 * null, so a missing resource leaves the current template in place.
 */
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Interaction logic for TableContent.xaml
    /// </summary>
    public partial class TableContent : DockPanel
    {
        public TableContent()
        {
            InitializeComponent();
        }

        public void SetTemplate(TableTemplate tableTemplate)
        {
            if (tableTemplate != null)
            {
                GridBehavior.TableTemplate = tableTemplate;
            }
        }
    }
}
