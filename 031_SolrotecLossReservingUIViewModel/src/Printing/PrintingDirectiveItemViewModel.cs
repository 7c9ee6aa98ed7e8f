using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// A View Model for viewing and manipulating printing item of type 'PrintingDirective'
    /// </summary>
    public class PrintingDirectiveItemViewModel : PrintingItemViewModel<PrintingDirectiveItem>
    {
        #region constructors

        /// <summary>
        /// Initializes an instance of the <see cref="PrintingDirectiveItemViewModel"/> class with a <see cref="PrintingDirectiveItem"/>
        /// </summary>
        public PrintingDirectiveItemViewModel( PrintingDirectiveItem printingItem ) : base( printingItem ) { }

        #endregion

        #region public members

        /// <summary>
        /// return the view model's icon path
        /// </summary>
        public override string IconPath
        {
            get
            {
                // Both icons use the same empty 16-pixel image from the views assembly, so
                // directive rows show no icon.
                return @"pack://application:,,,/Solrotec.LossReserving.UI.Views;component" + @"/Images/empty16.png";
            }
        }

        /// <summary>
        /// return the view model's status icon path
        /// </summary>
        public override string StatusIconPath
        {
            get
            {
                return @"pack://application:,,,/Solrotec.LossReserving.UI.Views;component" + @"/Images/empty16.png";
            }
        }

        /// <summary>
        /// return true
        /// </summary>
        public override bool IsPrintingDirective { get { return true; } }

        #endregion
    }
}
