/*
 * Wraps a PrintingItem for display in a printing list. It exposes selection state, display text,
 * ids, the item's data object type and status, its icon paths, and five settable print levels.
 * Each part can be queried for printability and for whether it is deterministic, stochastic or a
 * directive.
 */
using System.ComponentModel;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.ViewModel.Printing {
    public interface IPrintingItemViewModel : INotifyPropertyChanged {
        bool IsSelected { get; set; }

        string Display { get; }
        int RPID { get; }
        string ShortId { get; }
        DataObjectType? ItemDataObjectType { get; }
        DataObjectStatus? ItemDataObjectStatus { get; }
        string ItemDataType1 { get; }
        string ItemDataType2 { get; }
        string IconPath { get; }
        string StatusIconPath { get; }

        string PrintLevel1 { get; set; }
        string PrintLevel2 { get; set; }
        string PrintLevel3 { get; set; }
        string PrintLevel4 { get; set; }
        string PrintLevel5 { get; set; }

        PrintingItem PrintingItem { get; }
        void RaiseUpdate();

        bool IsPrintable();
        bool IsDeterministic();
        bool IsStochastic();
        bool IsPrintingDirective { get; }

        /// <summary>
        /// Sets one print level by number, as the five PrintLevel properties do individually, while
        /// GetPrintLevel returns a single string.
        /// </summary>
        void SetPrintLevel(int level, string value);

        string GetPrintLevel();

        /// <summary>
        /// The local display ID might be needed to reflect some margin change within the printing item
        /// </summary>
        void UpdateDisplay();
    }
}
