/*
 * Printable column table view that binds an InputViewModel as DataContext. Printing code gets the
 * layout root, the view model's title and footnote, and the grid descriptor built by
 * PrintingBehavior from it. Dispose releases both the view model and the behavior, and the view
 * cannot answer these calls afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls.Printing;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.Views.Deterministic.Tables
{
    /// <summary>
    /// Interaction logic for PrintingColumnView.xaml
    /// </summary>
    public partial class PrintingColumnView : UserControl, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid
    {
        public PrintingColumnView(InputViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// The as-cast yields null if DataContext is not an InputViewModel, and every member that
        /// uses it would then throw NullReferenceException.
        /// </summary>
        private InputViewModel ViewModel { get { return this.DataContext as InputViewModel; } }

        public FrameworkElement GetPrintRoot()
        {
            return LayoutRoot;
        }

        public void Dispose()
        {
            // ViewModel is read from DataContext, so the view model has to be disposed before
            // DataContext is cleared; in the other order ViewModel would be null here.
            ViewModel.Dispose();
            this.DataContext = null;
            PrintingBehavior.Detach();
            // With the behavior set to null, GetGridDescriptor throws, so it must not be called
            // after Dispose.
            PrintingBehavior = null;
        }

        public string GetTableName()
        {
            return ViewModel.Title;
        }

        public string GetTableFootnote()
        {
            return ViewModel.Footnote;
        }

        public bool PrintsFootnote()
        {
            return true;
        }

        public AriusGridDescriptor GetGridDescriptor()
        {
            return PrintingBehavior.GetAriusGridDescriptor();
        }
    }
}
