using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The group bar of the table library: one group per navigation view of its owner
    /// (NavNodeItems: Data, Exhibits, Methods, Reports, the stochastic groups), the selected
    /// group being the owner's SelectedNavNode.
    /// </summary>
    public partial class ClassicNavigationBar : UserControl
    {
        public ClassicNavigationBar()
        {
            InitializeComponent();
        }
    }
}
