/*
 * Printable method table view over a MethodViewModel. The constructor rejects a null view model,
 * sets PrintingBehavior's highlighted-cell flag and binds the view model. Printing code then asks
 * for the layout root, title, footnote, cell note, grid descriptor and AutoSizing task, each read
 * from the view model or from PrintingBehavior. Dispose disposes the view model, detaches and
 * drops the behavior, and clears DataContext last.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls.Printing;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.Views.Deterministic.Tables
{
    /// <summary>
    /// Interaction logic for PrintingMethodView.xaml
    /// </summary>
    public partial class PrintingMethodView : UserControl, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid, ICellNoteProvider
    {
        public PrintingMethodView(MethodViewModel vm, bool showHighlightedCells)
        {
            // The check runs before InitializeComponent, so a null argument throws
            // ArgumentNullException without building the visual tree.
            if (vm == null)
                throw new ArgumentNullException(nameof(vm));

            InitializeComponent();
            PrintingBehavior.ShowHighlightedCells = showHighlightedCells;
            this.DataContext = vm;
        }

        MethodViewModel ViewModel { get { return this.DataContext as MethodViewModel; } }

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
            // Order matters here: ViewModel is read from DataContext, so it must be disposed
            // before DataContext becomes null.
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
            return ViewModel.Footnote;
        }

        public bool PrintsFootnote()
        {
            return true;
        }

        public AriusGridDescriptor GetGridDescriptor()
        {
            // This delegates to PrintingBehavior, which is null after Dispose, so the call then
            // throws NullReferenceException.
            return PrintingBehavior.GetAriusGridDescriptor();
        }

        public string GetCellNote()
        {
            return ViewModel.GetCellNote();
        }
    }
}
