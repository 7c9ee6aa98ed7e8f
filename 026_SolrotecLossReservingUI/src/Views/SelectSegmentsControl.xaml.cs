using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for SelectSegmentsControl.xaml
    /// </summary>
    [Export("SelectSegmentsControl", typeof(UserControl))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SelectSegmentsControl
    {
        /// <summary>
        /// Exported as a UserControl under this contract name. NonShared gives every import its own
        /// instance.
        /// </summary>
        public SelectSegmentsControl()
        {
            InitializeComponent();
        }
    }
}
