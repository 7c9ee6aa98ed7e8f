/*
 * Prints the fixed "Cape Cod Model Assumptions" table. Its grid descriptor comes from
 * PrintingBehavior. Dispose detaches that behavior and nulls it, so the descriptor has to be
 * requested before the view is disposed.
 */
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.Views.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.PrintingViews.ContentItems.Options
{
    /// <summary>
    /// Interaction logic for PrintingODP_CC_Options.xaml
    /// </summary>
    public partial class PrintingODP_CC_Options : View, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid
    {
        public PrintingODP_CC_Options()
        {
            InitializeComponent();
            // Sizing follows the inner LayoutPanel, but the printed element is LayoutRoot, as
            // returned by GetPrintRoot.
            this.SizeToContentPanel = LayoutPanel;
        }

        public FrameworkElement GetPrintRoot()
        {
            return this.LayoutRoot;
        }

        public void Dispose()
        {
            this.PrintingBehavior.Detach();
            this.PrintingBehavior = null;
        }

        public string GetTableName()
        {
            return "Cape Cod Model Assumptions";
        }

        public string GetTableFootnote()
        {
            return string.Empty;
        }

        public bool PrintsFootnote()
        {
            return false;
        }

        public AriusGridDescriptor GetGridDescriptor()
        {
            // Depends on PrintingBehavior still being set, which stops being true once Dispose has
            // run.
            return PrintingBehavior.GetAriusGridDescriptor();
        }
    }
}
