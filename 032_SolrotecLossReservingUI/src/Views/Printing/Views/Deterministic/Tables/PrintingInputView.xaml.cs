/*
 * Printable input table view over an InputViewModel. It gives printing code the title, footnote,
 * cell note, grid descriptor and AutoSizing task. Besides its markup content, it can host one
 * extra element, Extension, which is placed in row 1 of LayoutRoot. The setter removes the
 * previous element before adding the new one. Dispose disposes the view model, detaches
 * PrintingBehavior and only then clears DataContext.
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
    /// Interaction logic for PrintingInputView.xaml
    /// </summary>
    public partial class PrintingInputView : UserControl, IProvideGrid, IDisposePrint, IPrintTitle, IPrintableGrid, ICellNoteProvider
    {
        public PrintingInputView(InputViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private InputViewModel ViewModel { get { return this.DataContext as InputViewModel; } }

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
            // The view model is disposed while DataContext still holds it, because ViewModel reads
            // DataContext.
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
            return PrintingBehavior.GetAriusGridDescriptor();
        }

        public string GetCellNote()
        {
            return ViewModel.GetCellNote();
        }

        /// <summary>
        /// Holds the element the Extension setter added to LayoutRoot, so it can be removed when it
        /// is replaced.
        /// </summary>
        private FrameworkElement _extension;
        public FrameworkElement Extension
        {
            get { return _extension; }
            set
            {
                // Because removal comes first, assigning the same element again re-adds it instead
                // of inserting it twice, and assigning null just removes the current one.
                if (_extension != null)
                    LayoutRoot.Children.Remove(_extension);
                _extension = value;
                if (_extension != null)
                {
                    // Row index 1 is the second row of LayoutRoot, and the attached value is set
                    // before the element joins the children.
                    Grid.SetRow(_extension, 1);
                    LayoutRoot.Children.Add(_extension);
                }
            }
        }
    }
}
