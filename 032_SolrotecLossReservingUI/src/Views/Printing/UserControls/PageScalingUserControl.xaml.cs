using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PageScalingUserControl.xaml
    /// </summary>
    public partial class PageScalingUserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PageScalingUserControl"/> class.
        /// </summary>
        public PageScalingUserControl()
        {
            // Loads the XAML, which builds the four radio buttons sharing the PageScaling group so
            // only one option is selected.
            InitializeComponent();
        }
    }
}
