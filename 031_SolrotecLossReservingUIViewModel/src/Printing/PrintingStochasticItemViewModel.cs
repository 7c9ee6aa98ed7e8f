/*
 * Wraps a PrintingPageStochasticItem for the print list, passing its type labels and icon paths
 * through from the item and reporting it as printable and stochastic.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// A View Model for viewing and manipulating printing item of type 'Stochastic'
    /// </summary>
    public class PrintingStochasticItemViewModel : PrintingItemViewModel<PrintingPageStochasticItem>
    {
        public PrintingStochasticItemViewModel( PrintingPageStochasticItem printingItem ) : base( printingItem ) { }

        #region Public Properties
        /// <summary>
        /// Stochastic items have no short id, so the fixed text "N/A" is shown for every instance.
        /// </summary>
        public override string ShortId { get { return "N/A"; } }
        public override string ItemDataType1 { get { return PrintingItem.ItemDataType1; } }
        public override string ItemDataType2 { get { return PrintingItem.ItemDataType2; } }
        public override string IconPath { get { return PrintingItem.IconPath; } }
        public override string StatusIconPath { get { return PrintingItem.StatusIconPath; } }
        #endregion

        #region PrintingItemViewModel Members

        public override bool IsPrintable()
        {
            return true;
        }

        /// <summary>
        /// Reports true for every instance, which marks this wrapper as the stochastic kind of
        /// printing item.
        /// </summary>
        public override bool IsStochastic()
        {
            return true;
        }
        #endregion
    }
}
