/*
 * Printable scalar table view over a ScalarViewModel that gives printing code the layout root,
 * title, cell note, grid descriptor and AutoSizing task. Unlike the other table views here, it
 * prints no footnote: GetTableFootnote returns an empty string and PrintsFootnote returns false.
 * Dispose disposes the view model, detaches PrintingBehavior and clears DataContext last.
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
    /// Interaction logic for PrintingScalarView.xaml
    /// </summary>
    public partial class PrintingScalarView : UserControl, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid, ICellNoteProvider
    {
        public PrintingScalarView(ScalarViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// This is null if DataContext is not a ScalarViewModel, for example after Dispose, and the
        /// members that use it then throw NullReferenceException.
        /// </summary>
        ScalarViewModel ViewModel { get { return this.DataContext as ScalarViewModel; } }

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
            // The view model must be disposed before DataContext is cleared, since this property
            // reads it from there.
            ViewModel.Dispose();
            PrintingBehavior.Detach();
            PrintingBehavior = null;
            this.DataContext = null;
        }

        public string GetTableName()
        {
            return ViewModel.Title;
        }

        public string GetTableFootnote()
        {
            // It returns empty rather than null, so callers that ignore PrintsFootnote still get a
            // usable string.
            return string.Empty;
        }

        public bool PrintsFootnote()
        {
            return false;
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
