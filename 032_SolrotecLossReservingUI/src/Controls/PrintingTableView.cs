/*
 * When its content becomes a PrintingTableContent panel, the view looks up the "TableTemplate"
 * resource from its own place in the element tree, applies it to the panel and keeps that panel.
 * The print interfaces then reach the grid, the grid descriptor and disposal through the stored
 * panel, so content must have been attached before GetPrintRoot, GetGridDescriptor or Dispose is
 * called. The printed title comes from a Table DataContext, and no footnote is printed.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Controls
{
    public class PrintingTableView : PrintingView, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid
    {
        private PrintingTableContent _printingTableContent;

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Content that is not a Panel is skipped here, and a Panel of another type becomes
            // null in the second cast, which AttachData ignores.
            Panel panel = newContent as Panel;

            if (panel != null)
            {
                AttachData(panel as PrintingTableContent);
            }
        }

        protected void AttachData(PrintingTableContent tc)
        {
            if (tc == null)
            {
                return;
            }

            // TryFindResource gives null when no resource is found, and casting that null to
            // TableTemplate still yields null.
            TableTemplate tableTemplate = (TableTemplate)TryFindResource("TableTemplate");
            tc.SetTemplate(tableTemplate);

            // The reference is only replaced on a successful attach, so unrelated content leaves
            // the earlier panel stored.
            _printingTableContent = tc;
        }

        protected PrintingTableContent GetPrintingTableContent()
        {
            return _printingTableContent;
        }

        #region IProvideGrid Members

        public FrameworkElement GetPrintRoot()
        {
            return GetPrintingTableContent().GetGrid();
        }

        #endregion IProvideGrid Members

        #region IDisposePrint Members

        public void Dispose()
        {
            _printingTableContent.Dispose();
        }

        #endregion IDisposePrint Members

        #region IPrintTitle Members

        public string GetTableName()
        {
            // Without a Table DataContext the title is the empty string.
            Table table = DataContext as Table;
            if (table == null)
            {
                return string.Empty;
            }
            return table.TableHeader.Title;
        }

        public string GetTableFootnote()
        {
            return string.Empty; // no footnote to print
        }

        public bool PrintsFootnote()
        {
            return false; // no footnote to print.
        }

        #endregion IPrintTitle Members

        public AriusGridDescriptor GetGridDescriptor()
        {
            return GetPrintingTableContent().PrintingBehavior.GetAriusGridDescriptor();
        }
    }
}
