/*
 * Shows GLM residuals by exposure period in a WPF chart, and lets the user drag across the chart's
 * column bars to pick a contiguous range that becomes a parameter appended to the segment's GLM
 * model string. When the data context changes, the view subscribes to the new data set's
 * PropertyChanged, hands the data set to an inner residual view model that backs the chart, and
 * registers the mean-residual series for the "Before" and "After" visual states. The mouse
 * handlers share mouseDown, startSelection and endSelection: a press on a bar starts a selection,
 * moves extend it, and release converts it to a 1-based column range that enables the New button.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.ObjectModel;

using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Views.Behaviors;
using Solrotec.LossReserving.UI.Views.ContentItems.Options;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Graphs
{
    public partial class ExposurePeriodResidualPlot
    {
        private ObservableCollection<Rectangle> _selections = new ObservableCollection<Rectangle>();

        /// <summary>
        /// Backs the chart instead of the control's own DataContext; it receives the data set and
        /// visual state, and its ByExpPeriod points drive the y-axis scaling.
        /// </summary>
        private GlmResidualGraphVM _residuals = new GlmResidualGraphVM();

        public ExposurePeriodResidualPlot()
        {
            InitializeComponent();
            SizeToContentPanel = LayoutRoot;
            ExposurePeriodChart.DataContext = _residuals;
            // PreviewMouseDown tunnels, so the press is seen here before chart elements beneath
            // the pointer can handle it.
            PreviewMouseDown += ExposurePeriodResidualPlot_PreviewMouseDown;
            MouseMove += ExposurePeriodResidualPlot_MouseMove;
            MouseUp += ExposurePeriodResidualPlot_MouseUp;
        }

        private void OnSourceDataChanged(object sender, PropertyChangedEventArgs e)
        {
            // Queues the label and axis refresh on the control's dispatcher instead of running it
            // inside the property notification.
            Dispatcher.BeginInvoke(
                () =>
                {
                    SetYAxes();
                    SetLabels();
                });
        }

        /// <summary>
        /// True only between a press that hit a column bar and the next mouse up; it gates whether
        /// moves extend the selection.
        /// </summary>
        bool mouseDown;
        private GraphDataObject graphdata;
        private GraphHelper helper;

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old helper is detached before a new one is created below, so bindings to the
            // previous data do not linger.
            helper?.DetachAll();
            base.OnDataContextChanged(sender, e);
            this.graphdata = GraphDataObject.GetInstance(DataContext);
            // Moving the handler from the old data set to the new one means only the current data
            // set triggers refreshes; a context that is not an IGlmResidualGraphDataSet leaves
            // _residuals.Data null.
            if (e.OldValue is IGlmResidualGraphDataSet oldVm)
            {
                oldVm.PropertyChanged -= OnSourceDataChanged;
            }
            var vm = DataContext as IGlmResidualGraphDataSet;
            _residuals.Data = vm;
            if (vm != null)
            {
                vm.PropertyChanged += OnSourceDataChanged;
            }
            SetLabels();
            helper = new GraphHelper(Resources);
            SetGraphData(graphdata, helper, vm);
            // Quick add needs more than one point in both dimensions; a LengthX of 1, for example,
            // disables the button.
            QuickAddButton.IsEnabled =
                graphdata != null && graphdata.GlmResPlots1 != null && graphdata.GlmResPlots1.LengthX > 1 && graphdata.GlmResPlots1.LengthY > 1;
        }

        private void SetGraphData(GraphDataObject graphdata, GraphHelper helper, IGlmResidualGraphDataSet vm)
        {

            if (graphdata == null)
                return;
            // The source is chosen by visual state name, and any state other than "Before" or
            // "After" throws InvalidOperationException.
            helper.SetDataSource("MeanData1", ps =>
            {
                switch (ps.StateName)
                {
                    case "Before":
                        return graphdata.MeanResidPriorToHeteroExpo;
                    case "After":
                        return graphdata.MeanResidAfterHeteroExpo;
                    default:
                        throw new InvalidOperationException();
                }
            });
            SetYAxes();
        }

        public override void WindowClosed(object sender, EventArgs e)
        {
            helper?.DetachAll();
            // Releases the NotifyEventManager registration for GlmResPlots1 before the base class
            // handles the close.
            if (graphdata != null)
            {
                NotifyEventManager.Detach(graphdata.GlmResPlots1, this);
            }

            base.WindowClosed(sender, e);
        }
        protected override void GoToState(string stateName)
        {
            base.GoToState(stateName);
            // The inner view model follows the state; only the two known states change the title,
            // so any other name keeps the previous one.
            _residuals.State = stateName;
            switch (stateName)
            {
                case "Before":
                    YAxis.Title = "Pearson Residuals";
                    break;
                case "After":
                    YAxis.Title = "Deviance Residuals";
                    break;
            }
            SetYAxes();
        }
        private void SetLabels()
        {
            // A direct cast, so a non-null DataContext that is not ITableMetadata throws
            // InvalidCastException instead of returning.
            var vm = (ITableMetadata)DataContext;
            if (vm == null) return;
            XAxisAccident.Values = vm.AccSerialDates;
            var expLab = vm.ExpFormatString;
            XAxisAccident.FormatString = expLab;
        }

        /// <summary>
        /// Keeps the axis symmetric about zero with at least ±1.1. For example, Y from -2.5 to 1.8
        /// gives a limit of 2.5, scaled to 2.75, so the axis runs from -2.75 to 2.75; Y within ±0.4
        /// keeps the floor of 1.0, giving ±1.1.
        /// </summary>
        private void SetYAxes()
        {
            var limit = 1.0;
            foreach (var byExpPeriod in new[] { _residuals.ByExpPeriod })
            {
                var range = byExpPeriod.GetRange(new PropertyPath("Y"));
                var localMax = Math.Max(Math.Abs(range.Max), Math.Abs(range.Min));
                if (localMax > limit)
                {
                    limit = localMax;
                }
            }
            limit = limit * 1.1;
            this.YAxis.Maximum = limit;
            this.YAxis.Minimum = -limit;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                InitializeFromDataContext();
            }
        }

        private void InitializeFromDataContext()
        {
        }

        /// <summary>
        /// Like SetYAxes but with no floor of 1.0, so a range of -0.2 to 0.5 gives an axis of
        /// ±0.55.
        /// </summary>
        private void AdjustVerticalAxis(GraphPointCollection byDevPeriod)
        {
            Range range = byDevPeriod.GetRange(new PropertyPath("Y"));
            var maxVal = Math.Max(Math.Abs(range.Min), Math.Abs(range.Max)) * 1.1;
            YAxis.Minimum = -maxVal;
            YAxis.Maximum = maxVal;
        }

        /// <summary>
        /// Repaints every column bar white and forgets both selection endpoints.
        /// </summary>
        private void ClearSelections()
        {
            _selections.Clear();
            IList<DependencyObject> columns = GlmChartParamBehavior.GetGlmChartParamColumns(this);
            foreach (var column in columns)
            {
                Rectangle r = column as Rectangle;
                SetBarFill(r, false);
            }
            startSelection = this.endSelection = null;
        }

        /// <summary>
        /// Paints the bars from whichever endpoint comes first in column order through the other,
        /// inclusive, so dragging backwards works too. With columns A, B, C, D, start C and end A,
        /// A opens the run and is removed from the list, B is filled, C closes it, and D stays
        /// white. With no end, the start is listed twice, so one bar both opens and closes.
        /// </summary>
        private void UpdateSelections()
        {
            var columns = GlmChartParamBehavior.GetGlmChartParamColumns(this);
            bool inSelection = false;
            List<Rectangle> tmpSelections = new List<Rectangle>();
            Func<Rectangle, bool> isSelected = r => tmpSelections.Contains(r);
            tmpSelections.Add(startSelection);
            tmpSelections.Add(endSelection ?? startSelection);

            foreach (var column in columns)
            {
                Rectangle r = column as Rectangle;
                if (!inSelection && isSelected(r))
                {
                    inSelection = true;
                    tmpSelections.Remove(r);
                }
                SetBarFill(r, inSelection);
                if (inSelection && isSelected(r))
                {
                    inSelection = false;
                    tmpSelections.Remove(r);
                }
            }
        }

        Rectangle startSelection = null;
        Rectangle endSelection = null;

        /// <summary>
        /// Hit-tests at the pointer and stops at the first Rectangle tagged "ColumnBar". A starting
        /// press clears the old selection and sets the start; a move sets the end only when the bar
        /// differs, which avoids repainting on every move over the same bar. The method returns
        /// true only when a bar was hit.
        /// </summary>
        private bool DoSelection(object sender, MouseEventArgs e, bool isSelectionStarted)
        {
            bool retval = false;
            Point pt = e.GetPosition((UIElement)sender);
            VisualTreeHelper.HitTest(this, null, result =>
            {
                if (result.VisualHit is Rectangle)
                {
                    Rectangle element = (Rectangle)result.VisualHit;
                    if (element.Tag as string == "ColumnBar")
                    {
                        bool selectionChanged = false;
                        if (isSelectionStarted)
                        {
                            ClearSelections();
                            selectionChanged = true;
                            startSelection = element;
                        }
                        else if (endSelection != element)
                        {
                            selectionChanged = true;
                            endSelection = element;
                        }

                        if (selectionChanged)
                        {
                            UpdateSelections();
                        }
                        retval = true;
                        return HitTestResultBehavior.Stop;
                    }
                }
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(pt));
            return retval;
        }

        private void ExposurePeriodResidualPlot_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DoSelection(sender, e, true))
            {
                // Capture is taken only when the press landed on a bar, so moves outside the
                // control keep extending the selection until release.
                CaptureMouse();
                mouseDown = true;
            }
        }
        private void ExposurePeriodResidualPlot_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                DoSelection(sender, e, false);
            }
        }
        private void ExposurePeriodResidualPlot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs even when no selection was started, so every release recomputes whether the New
            // button is enabled.
            mouseDown = false;
            ReleaseMouseCapture();
            var range = GetSelectionRange();
            NewButton.IsEnabled = range.IsValid;
        }
        /// <summary>
        /// Returns 1-based column indices in column order, whatever the drag direction. A start on
        /// column 5 and an end on column 2 give (2, 5); a single bar at i gives (i, i); no
        /// selection gives (0, 0).
        /// </summary>
        private GlmColumnsRange GetSelectionRange()
        {
            Func<Rectangle, bool> isSelected = r => r == startSelection || r == endSelection;
            GlmColumnsRange retval = new GlmColumnsRange(0, 0);
            IList<DependencyObject> columns = GlmChartParamBehavior.GetGlmChartParamColumns(this);
            if (columns != null)
            {
                bool inSelect = false;
                for (int i = 1; i <= columns.Count; ++i)
                {
                    Rectangle r = columns[i - 1] as Rectangle;
                    if (isSelected(r))
                    {
                        if (!inSelect)
                        {
                            retval = new GlmColumnsRange(i, i);
                            inSelect = true;
                        }
                        else
                        {
                            retval = new GlmColumnsRange(retval.StartIndex, i);
                            break;
                        }
                    }
                }
            }
            return retval;
        }

        private void SetBarFill(Rectangle rect, bool isSelected)
        {
            rect.Fill = isSelected ? Brushes.Aqua : Brushes.White;
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            // A missing segment, GLM or model options gives the dialog an empty model string
            // instead of throwing.
            var segment = (DataContext as ICanGetSegment)?.Segment;
            var numDevPeriods = ObjectManager.Instance.ProjectStructure.NumDevPeriods;
            var numExpPeriods = ObjectManager.Instance.ProjectStructure.NumExpPeriods;
            GlmAddParameterVM vm = new GlmAddParameterVM(segment?.GLM?.ModelOptions?.GlmString ?? string.Empty,
                GlmGraphSource.ErrorTermGraph, GetSelectionRange(), numDevPeriods, numExpPeriods);
            GLM_AddParameter dialog = new GLM_AddParameter();
            dialog.DataContext = vm;
            var dialogResult = dialog.ShowDialog();
            // Only a confirmed dialog with a known segment changes the model; cancelling leaves
            // the string untouched.
            if (dialogResult == true
                && segment != null)
            {
                var originalString = segment.GLM.ModelOptions.GlmString;
                // Appends the new parameter after a single space, or uses it alone when the
                // current string is null or empty.
                if (!string.IsNullOrEmpty(originalString))
                {
                    originalString = originalString + " " + vm.ParameterString;
                }
                else
                {
                    originalString = vm.ParameterString;
                }
                segment.GLM.ModelOptions.GlmString = originalString;
                // Tells the user through the inner view model's interaction request that the
                // parameter was added.
                _residuals.NotifyParameterAdded.Raise(new global::Prism.Interactivity.InteractionRequest.Notification { Title = "GLM Parameterization", Content = "Parameter has been added." });
            }
        }

        /// <summary>
        /// Asks for confirmation, then adds one quick-add parameter per column, with i running from
        /// 1 to the number of bars.
        /// </summary>
        private void QuickAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to add a Level/Constant parameter to every column?", "Quick Add", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            var segment = (DataContext as ICanGetSegment)?.Segment;
            if (segment == null) return;

            IList<DependencyObject> columns = GlmChartParamBehavior.GetGlmChartParamColumns(this);
            for (int i = 1; i <= columns.Count; ++i)
            {
                GlmColumnsRange range = new GlmColumnsRange(i, i);
                GlmQuickAddParameterVM vm = new GlmQuickAddParameterVM(GlmGraphSource.ErrorTermGraph, i);

                string newElement = vm.ParameterString;
                // The string is read again on each pass, so parameters appended earlier in the
                // loop count in the check below.
                var originalModelString = segment.GLM.ModelOptions.GlmString;
                // A substring check skips parameters whose text already appears in the model
                // string, so repeated quick adds do not duplicate them.
                if (originalModelString == null || !originalModelString.Contains(newElement))
                {
                    if (!string.IsNullOrEmpty(originalModelString))
                    {
                        originalModelString = originalModelString + " " + vm.ParameterString;
                    }
                    else
                    {
                        originalModelString = vm.ParameterString;
                    }
                    segment.GLM.ModelOptions.GlmString = originalModelString;
                }
            }
        }
    }
}
