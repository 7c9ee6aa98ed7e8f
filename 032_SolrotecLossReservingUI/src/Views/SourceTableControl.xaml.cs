using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for SourceTableControl.xaml
    /// </summary>
    public partial class SourceTableControl : UserControl
    {
        /// <summary>
        /// Not exported through MEF, unlike the exported controls here.
        /// </summary>
        public SourceTableControl()
        {
            InitializeComponent();
        }
    }
}
