/*
 * Provides a printable layout of aggregation assumptions. The constructor sets LayoutPanel as the
 * size-to-content panel, and GetPrintRoot hands LayoutRoot to the printing code. Dispose releases
 * the eight printing behaviors declared in the markup. The title methods give the name
 * "Calculated" only when bound to a Table, and report that there is no footnote.
 */
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.Views;
using Solrotec.LossReserving.UI.Views.Behaviors;
using Prism.Events;

namespace Solrotec.LossReserving.UI.PrintingViews
{
    /// <summary>
    /// Interaction logic for PrintingAggregationAssumptions.xaml
    /// </summary>
    public partial class PrintingAggregationAssumptions : View, IProvideGrid, IDisposePrint, IPrintTitle
    {
        public PrintingAggregationAssumptions()
        {
            InitializeComponent();
            this.SizeToContentPanel = LayoutPanel;
        }

        public FrameworkElement GetPrintRoot()
        {
            return (FrameworkElement)LayoutRoot;
        }

        /// <summary>
        /// Detaches each of the eight printing behaviors and clears its field, so the view stops
        /// holding them once printing is done.
        /// </summary>
        public void Dispose()
        {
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
            // Any DataContext that is not a Table, null included, gives an empty name instead of
            // "Calculated".
            if (!(DataContext is Table))
                return string.Empty;

            return "Calculated";
        }

        public string GetTableFootnote()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns false to match the empty footnote from GetTableFootnote, so no footnote area is
        /// printed.
        /// </summary>
        public bool PrintsFootnote()
        {
            return false;
        }

    }
}
