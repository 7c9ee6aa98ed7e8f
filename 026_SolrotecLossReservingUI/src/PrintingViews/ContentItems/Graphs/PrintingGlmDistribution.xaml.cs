/*
 * Shows a distribution graph for printing. Whenever the data context changes, the graph helper is
 * detached first and then rebound. The two named sources "HistogramData" and "KernelData" are fed
 * from the Distribution of the GraphDataObject resolved from the new context. Printing gets
 * LayoutRoot as its root and the data set Title as its table name, with no footnote.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using System.Windows.Markup;

namespace Solrotec.LossReserving.UI.PrintingViews.ContentItems.Graphs
{
    /// <summary>
    /// Interaction logic for PrintingGlmDistribution.xaml
    /// </summary>
    public partial class PrintingGlmDistribution : GraphView, IProvideGrid, IDisposePrint, IPrintTitle
    {
        private GraphHelper helper;

        public PrintingGlmDistribution()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the helper receives the Resources already
            // loaded from the XAML.
            helper = new GraphHelper(this.Resources);
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.OnDataContextChanged(sender, e);
            helper.DetachAll();

            // A null result means nothing is bound, so the graph stays detached for this context.
            GraphDataObject go = GraphDataObject.GetInstance(this.DataContext);
            if (go != null)
            {
                helper.SetDataSources(new[] { "HistogramData", "KernelData" }, go.Distribution);
            }
            else
            {
                helper.DetachAll();
            }
        }

        public FrameworkElement GetPrintRoot()
        {
            return this.LayoutRoot;
        }

        public void Dispose()
        {
            helper.DetachAll();
            GraphDataObject.GetInstance(this.DataContext);
        }

        public string GetTableName()
        {
            // When the context is not an IUnpaidGraphDataSet, an empty title is returned instead
            // of failing.
            IUnpaidGraphDataSet ds = this.DataContext as IUnpaidGraphDataSet;
            if (ds == null)
                return string.Empty;

            return ds.Title;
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
