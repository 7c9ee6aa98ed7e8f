/*
 * Code-behind that only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    public partial class ImportControl : UserControl
    {
        public ImportControl()
        {
            InitializeComponent();
        }
    }
}
