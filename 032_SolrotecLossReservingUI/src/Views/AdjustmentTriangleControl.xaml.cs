using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The strip under an adjustment triangle (an input view's Extension): the diagonal and the
    /// cutoff of the adjustment view model it inherits as DataContext.
    /// </summary>
    public partial class AdjustmentTriangleControl : UserControl
    {
        public AdjustmentTriangleControl()
        {
            InitializeComponent();
        }
    }
}
