/*
 * Printable exhibit table view over an ExhibitViewModel. The constructor passes the highlight flag
 * to PrintingBehavior and then binds the view model. Printing code takes the title from the view
 * model's TableName, along with the footnote, the cell note and the grid descriptor. It can await
 * AutoSizing from the behavior before using the layout. Dispose takes down the view model and then
 * the behavior.
 */
using System.Threading.Tasks;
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
    /// Interaction logic for PrintingExhibitView.xaml
    /// </summary>
    public partial class PrintingExhibitView : UserControl, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid, ICellNoteProvider
    {
        public PrintingExhibitView(ExhibitViewModel vm, bool showHighlightedCells)
        {
            InitializeComponent();
            // PrintingBehavior is used only after InitializeComponent, and the flag is set before
            // the view model is bound.
            PrintingBehavior.ShowHighlightedCells = showHighlightedCells;
            this.DataContext = vm;
        }

        ExhibitViewModel ViewModel { get { return this.DataContext as ExhibitViewModel; } }

        /// <summary>
        /// This exposes the behavior's own task, so awaiting it waits on PrintingBehavior; reading
        /// it after Dispose throws because the behavior is null by then.
        /// </summary>
        public Task AutoSizing
        {
            get { return PrintingBehavior.AutoSizing; }
        }

        public FrameworkElement GetPrintRoot()
        {
            return LayoutRoot;
        }

        public void Dispose()
        {
            // Disposing through ViewModel has to come before clearing DataContext, because
            // ViewModel is derived from it.
            ViewModel.Dispose();
            this.DataContext = null;
            PrintingBehavior.Detach();
            PrintingBehavior = null;
        }

        public string GetTableName()
        {
            return ViewModel.TableName;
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

        public string GetCellNote()
        {
            return ViewModel.GetCellNote();
        }
    }
}
