/*
 * Hosts a chart view and a toolbar, and hands each its part of the graph view model whenever
 * DataContext becomes an IGraphControlVM. Unloading disposes the view model, clears DataContext
 * and disposes child elements. For printing, it supplies the chart's inner content as the print
 * root and passes title and footnote requests on to the DataContext. When no finite size is
 * offered, it measures at a fixed fallback size.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
    /// <summary>
    /// Interaction logic for GraphControlView.xaml
    /// </summary>
    internal partial class GraphControlView : IProvideGrid, IDisposePrint, IPrintTitle
    {
        public static readonly DependencyProperty ChartProperty =
            DependencyProperty.Register(nameof(Chart), typeof(ChartBaseView), typeof(GraphControlView));

        public static readonly DependencyProperty ToolbarProperty =
            DependencyProperty.Register(nameof(Toolbar), typeof(GraphToolbarView), typeof(GraphControlView));
        
        public ChartBaseView Chart
        {
            get => (ChartBaseView)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        public GraphToolbarView Toolbar
        {
            get => (GraphToolbarView)GetValue(ToolbarProperty);
            set => SetValue(ToolbarProperty, value);
        }

        public GraphControlView()
        {
            InitializeComponent();

            // Both parts are created here so that a DataContext assigned later can be forwarded to
            // them.
            Chart = new ChartBaseView();
            Toolbar = new GraphToolbarView();

            Unloaded += (sender, args) => DisposeVM();
        }

        private void DisposeVM()
        {
            (this.DataContext as IGraphControlVM)?.Dispose();
            // Setting DataContext to null raises OnPropertyChanged, which returns early because
            // null is not an IGraphControlVM.
            DataContext = null;
            this.DisposeAllChildren();
        }

        /// <summary>
        /// Print disposal disposes only child elements; the view model and DataContext are left in
        /// place.
        /// </summary>
        void IDisposePrint.Dispose()
        {
            this.DisposeAllChildren();
        }

        FrameworkElement IProvideGrid.GetPrintRoot()
        {
            // The print root is the content of the UserControl held by the chart view; it gets a
            // margin of 1 and a fresh layout pass before it is returned.
            var root = (Chart?.Content as UserControl)?.Content as FrameworkElement;
            root.Margin = new Thickness(1);
            root.UpdateLayout();
            return root;
        }
        string IPrintTitle.GetTableName()
        {
            // Returns an empty string when the DataContext does not implement IPrintTitle; the
            // footnote works the same way.
            if (DataContext is IPrintTitle title)
                return title.GetTableName();
            return string.Empty;
        }

        string IPrintTitle.GetTableFootnote()
        {
            if(DataContext is IPrintTitle title)
                return title.GetTableFootnote();
            return string.Empty;
        }

        bool IPrintTitle.PrintsFootnote()
        {
           return (DataContext as IPrintTitle)?.PrintsFootnote() ?? false;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only changes to DataContext whose new value is an IGraphControlVM are handled, so
            // null and other values are ignored.
            if (e.Property != DataContextProperty ||
                !(e.NewValue is IGraphControlVM newValue))
                return;

            BeginInit();
            if (Chart == null)
                return;
            // The chart view receives the Chart part and the toolbar receives RootToolbar, between
            // the BeginInit and EndInit calls.
            Chart.DataContext = newValue.Chart;
            if (Toolbar == null)
                return;
            Toolbar.DataContext = newValue.RootToolbar;
            EndInit();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // An infinite width or height, for example inside a scrolling or unconstrained parent,
            // is replaced by a fixed 576 by 384 size.
            if (double.IsInfinity(constraint.Height) || double.IsInfinity(constraint.Width))
                return base.MeasureOverride(new Size(576, 384));
            return base.MeasureOverride(constraint);
        }
    }
}
