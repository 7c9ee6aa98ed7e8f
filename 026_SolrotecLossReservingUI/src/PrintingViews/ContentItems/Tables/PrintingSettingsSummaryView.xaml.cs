/*
 * Prints a settings summary table. A title is produced only when the data context is a
 * SettingsSummary; any other context gives an empty name. Dispose releases eight printing
 * behaviors, PrintingBehavior1 to PrintingBehavior8, one after another. Each is detached and then
 * its field is cleared.
 */
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.Views.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.PrintingViews.ContentItems.Tables
{
    /// <summary>
    /// Interaction logic for PrintingSettingsSummaryView.xaml
    /// </summary>
    public partial class PrintingSettingsSummaryView : TableView, IProvideGrid, IDisposePrint, IPrintTitle
    {
        public PrintingSettingsSummaryView()
        {
            this.InitializeComponent();
            // Unlike the options views, the same LayoutRoot serves both as the size-to-content
            // panel and as the print root.
            this.SizeToContentPanel = LayoutRoot;
        }

        public FrameworkElement GetPrintRoot()
        {
            return this.LayoutRoot;
        }

        public void Dispose()
        {
            // Each behavior is detached before its field is nulled, since detaching needs the
            // reference. A behavior left out of this list would stay attached.
            PrintingBehavior1.Detach();
            PrintingBehavior1 = null;
            PrintingBehavior2.Detach();
            PrintingBehavior2 = null;
            PrintingBehavior3.Detach();
            PrintingBehavior3 = null;
            PrintingBehavior4.Detach();
            PrintingBehavior4 = null;
            PrintingBehavior5.Detach();
            PrintingBehavior5 = null;
            PrintingBehavior6.Detach();
            PrintingBehavior6 = null;
            PrintingBehavior7.Detach();
            PrintingBehavior7 = null;
            PrintingBehavior8.Detach();
            PrintingBehavior8 = null;
        }

        public string GetTableName()
        {
            // A null or foreign context fails this type test, so no title is printed for it.
            if (!(this.DataContext is SettingsSummary))
            {
                return string.Empty;
            }

            return "ODP Bootstrap Settings";
        }

        public string GetTableFootnote()
        {
            return string.Empty;
        }

        public bool PrintsFootnote()
        {
            return false;
        }
    }
}
