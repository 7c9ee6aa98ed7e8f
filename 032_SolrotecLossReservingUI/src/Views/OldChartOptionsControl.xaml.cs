/*
 * Plain user control whose constructor only loads its XAML layout; it carries no MEF export
 * attribute.
 */
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ChartOptionsControl.xaml
    /// </summary>
    public partial class OldChartOptionsControl : UserControl
    {
        public OldChartOptionsControl()
        {
            InitializeComponent();
        }
    }
}
