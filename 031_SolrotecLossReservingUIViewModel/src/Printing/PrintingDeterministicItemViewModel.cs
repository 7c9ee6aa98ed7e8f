using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using System;
using System.Globalization;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// A view model for a deterministic page item
    /// </summary>
    public class PrintingDeterministicItemViewModel : PrintingItemViewModel<PrintingPageDeterministicItem>
    {
        #region constructors

        private readonly Func<int, string> _nameProvider;

        /// <summary>
        /// Initializes an instance of the <see cref="PrintingDeterministicItemViewModel"/> class with a <see cref="PrintingPageDeterministicItem"/> and name resolver
        /// </summary>
        public PrintingDeterministicItemViewModel( PrintingPageDeterministicItem printingItem, Func<int, string> nameProvider ) : base( printingItem )
        {
            // Without a provider, NoUpdate returns the item's existing Title, so refreshing leaves
            // the title as it is.
            _nameProvider = nameProvider ?? NoUpdate;
            // Overwrites the item's title in the constructor, so creating the view model alters
            // the shared PrintingPageDeterministicItem.
            printingItem.Title = _nameProvider( printingItem.RPID );
        }

        #endregion

        #region public members

        public override int RPID { get { return PrintingItem.RPID; } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.ShortId"/> as string
        /// </summary>
        public override string ShortId { get { return PrintingItem.ShortId.ToString( CultureInfo.InvariantCulture ); } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.ItemDataObjectType"/>
        /// </summary>
        public override DataObjectType? ItemDataObjectType { get { return PrintingItem.ItemDataObjectType; } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.ItemDataObjectStatus"/>
        /// </summary>
        public override DataObjectStatus? ItemDataObjectStatus { get { return PrintingItem.ItemDataObjectStatus; } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.ItemDataType1"/>
        /// </summary>
        public override string ItemDataType1 { get { return PrintingItem.ItemDataType1; } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.ItemDataType2"/>
        /// </summary>
        public override string ItemDataType2 { get { return PrintingItem.ItemDataType2; } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.IconPath"/>
        /// </summary>
        public override string IconPath { get { return PrintingItem.IconPath; } }

        /// <summary>
        /// return the <seealso cref="PrintingPageDeterministicItem.StatusIconPath"/>
        /// </summary>
        public override string StatusIconPath { get { return PrintingItem.StatusIconPath; } }

        #endregion

        #region private members

        /// <summary>
        /// always return the <seealso cref="PrintingPageDeterministicItem.Title"/>
        /// </summary>
        /// <param name="id">the object id</param>
        /// <returns><seealso cref="PrintingPageDeterministicItem.Title"/></returns>
        private string NoUpdate( int id )
        {
            return PrintingItem.Title;
        }

        #endregion

        #region PrintingItemViewModel Overrides

        /// <summary>
        /// return true
        /// </summary>
        public override bool IsPrintable()
        {
            return true;
        }

        /// <summary>
        /// return true
        /// </summary>
        public override bool IsDeterministic()
        {
            return true;
        }

        /// <summary>
        /// update the title with the latest name and raise the PropertyChanged event
        /// </summary>
        public override void RaiseUpdate()
        {
            // The title must be refreshed before the base method raises its update, so listeners
            // read the new name rather than the old one.
            PrintingItem.Title = _nameProvider( RPID );
            base.RaiseUpdate();
        }

        /// <summary>
        /// override <seealso cref="PrintingItemViewModel{TItem}.UpdateDisplay"/>
        /// </summary>
        public override void UpdateDisplay()
        {
            // Refreshes the title before the base method redraws, for the same reason as in
            // RaiseUpdate.
            PrintingItem.Title = _nameProvider( RPID );
            base.UpdateDisplay();
        }

        #endregion
    }
}
