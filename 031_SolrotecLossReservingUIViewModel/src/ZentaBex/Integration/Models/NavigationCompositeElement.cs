/*
 * Places one token in a composite grid at Row and Column, spanning RowSpan rows and ColumnSpan
 * columns.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NavigationCompositeElement
    {
        public NavigationCompositeElementToken Token { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }
    }
}
