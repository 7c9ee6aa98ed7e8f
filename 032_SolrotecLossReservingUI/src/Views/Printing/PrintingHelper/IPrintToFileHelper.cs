using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// Builds, wraps and titles the controls that are exported to file.
    /// </summary>
    public interface IPrintToFileHelper
    {
        /// <summary>
        /// Asynchronous; returns the control paired with a bool flag. The print service and pass
        /// number are passed in alongside the segment and page item.
        /// </summary>
        Task<System.Tuple<UserControl, bool>> GetPrintableControl(Segment segment, PrintingPageItem item, IPrintToFileService printingToFileService, int passNum);

        /// <summary>
        /// The control we are printing is just a UserControl that doesn't have the BusyContent or BusyIndicator content. 
        /// This method wraps that control in a ContentControl that has a usable BusyIndicator, BusyContent, Title, 
        /// and ability to hide that display of the BusyIndicator.
        /// </summary>
        ContentControl WrapPrintableControl(UserControl control);

        /// <summary>
        /// This is just like the above method WrapPrintableControl, except this method wraps the UserControl inside of
        /// a ContentControl and a Window. Absent this step, the FrameworkControl heights/widths/margins/margins will be off.
        /// </summary>
        Window WrapPrintableControlInAWindow(UserControl control);

        /// <summary>
        /// Takes the wrapped ContentControl as well as the segment and item, so it is called after
        /// wrapping.
        /// </summary>
        string GetTitle(Segment segment, PrintingPageItem item, ContentControl control);
    }
}
