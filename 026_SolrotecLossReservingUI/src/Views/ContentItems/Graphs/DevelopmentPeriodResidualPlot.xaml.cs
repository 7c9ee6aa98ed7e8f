/*
 * Shows residuals by development period as a chart of column bars, and lets the user drag across
 * the bars to pick a contiguous range and add a GLM parameter for it to the segment's model
 * string. When the DataContext changes, the view moves its property-changed subscription to the
 * new data set, passes the data set to the residual view model, sets the axis labels and registers
 * a "MeanData1" source that is chosen by visual state. Mouse handlers hit-test the bars: a press
 * starts a selection and captures the mouse, a move extends it, and a release ends it and enables
 * the New button for a valid range. The Y axis is kept symmetric around zero. Quick add appends
 * one parameter per displayed column, skipping any whose text the string already holds.
 */
namespace Solrotec.LossReserving.UI.Views.ContentItems.Graphs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization.Charting;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Common;

    using Solrotec.LossReserving.UI.Controls;
    using Solrotec.LossReserving.UI.ViewModel;
    using Solrotec.LossReserving.UI.ViewModel.VM;

    public partial class DevelopmentPeriodResidualPlot : GraphView
    {
        ObservableCollection<Rectangle> _selections = new ObservableCollection<Rectangle>();
        /// <summary>
        /// Serves as the chart's DataContext; this view sets its Data and State and reads its
        /// ByDevPeriod points to size the Y axis.
        /// </summary>
        GlmResidualGraphVM _residuals = new GlmResidualGraphVM();

        /// <summary>
        /// True from a press that hit a bar until the next mouse-up; only while it is set does
        /// MouseMove extend the selection.
        /// </summary>
        bool mouseDown;

        GraphDataObject graphdata;
        GraphHelper helper;

        /// <summary>
        /// Bar hit by the press; endSelection is the latest bar reached while dragging and stays
        /// null until the drag reaches a bar.
        /// </summary>
        Rectangle startSelection;
        Rectangle endSelection;

        public DevelopmentPeriodResidualPlot()
        {
            this.InitializeComponent();
            this.SizeToContentPanel = LayoutRoot;
            this.ExposurePeriodChart.DataContext = _residuals; ;

            // Need PreviewMouseDown us, because charting control eats 
            // MouseDown event
            this.PreviewMouseDown += this.ExposurePeriodResidualPlot_PreviewMouseDown;
            // After a press on a bar the mouse is captured, so moves and the release still reach
            // this control when the pointer leaves it during a drag.
            this.MouseMove += this.ExposurePeriodResidualPlot_MouseMove;
            this.MouseUp += this.ExposurePeriodResidualPlot_MouseUp;
        }

        void OnSourceDataChanged(object sender, PropertyChangedEventArgs e)
        {
            // Queues the axis-range and label refresh on this control's dispatcher rather than
            // running it inside the change notification.
            DispatcherExtension.BeginInvoke(this.Dispatcher,
            new Action(() =>
            {
                this.SetYAxes();
                this.SetLabels();
            }));
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The helper built for the previous data context is detached before a new one replaces
            // it further down.
            if (this.helper != null)
            {
                this.helper.DetachAll();
            }

            base.OnDataContextChanged(sender, e);

            // May be null; SetGraphData then returns at once and QuickAddButton ends up disabled.
            graphdata = GraphDataObject.GetInstance(this.DataContext);
            // Unsubscribes the old data set so its later changes no longer refresh this view.
            if (e.OldValue is IGlmResidualGraphDataSet oldPlots)
            {
                oldPlots.PropertyChanged -= this.OnSourceDataChanged;
            }
            var newPlots = this.DataContext as IGlmResidualGraphDataSet;
            // Set to null when the new context is not a residual data set.
            _residuals.Data = newPlots;

            if (newPlots != null)
            {
                newPlots.PropertyChanged += this.OnSourceDataChanged;
            }

            this.SetLabels();

            this.helper = new GraphHelper(this.Resources);
            SetGraphData(graphdata, helper, newPlots);

            // Quick add needs GlmResPlots1 to have more than one point in both directions; for
            // example, LengthX of 1 disables it.
            QuickAddButton.IsEnabled = (graphdata != null &&
                graphdata.GlmResPlots1 != null &&
                graphdata.GlmResPlots1.LengthX > 1 &&
                graphdata.GlmResPlots1.LengthY > 1);
        }

        void SetGraphData(GraphDataObject graphdata, GraphHelper helper, IGlmResidualGraphDataSet vm)
        {
            if (graphdata == null)
            {
                return;
            }

            // The helper resolves "MeanData1" from the current state name: "Before" gives the mean
            // residuals prior to the hetero adjustment, "After" gives those after it, and any
            // other name throws.
            helper.SetDataSource("MeanData1", ps =>
            {
                switch (ps.StateName)
                {
                    case "Before":
                        return graphdata.MeanResidPriorToHeteroDevl;
                    case "After":
                        return graphdata.MeanResidAfterHeteroDevl;
                    default:
                        throw new InvalidOperationException();
                }
            });

            this.SetYAxes();
        }

        public override void WindowClosed(object sender, EventArgs e)
        {
            if (this.helper != null)
                this.helper.DetachAll();
            if (this.graphdata != null)
                NotifyEventManager.Detach(this.graphdata.GlmResPlots1, this);
            base.WindowClosed(sender, e);
        }

        protected override void GoToState(string stateName)
        {
            base.GoToState(stateName);
            // The state is passed to the view model before SetYAxes recomputes the range from its
            // ByDevPeriod points.
            _residuals.State = stateName;

            // Any other state name leaves the existing axis title unchanged.
            switch (stateName)
            {
                case "Before":
                    this.YAxis.Title = "Pearson Residuals";
                    break;
                case "After":
                    this.YAxis.Title = "Deviance Residuals";
                    break;
            }
            this.SetYAxes();
        }

        void SetLabels()
        {
            // A null context returns early; a non-null context that is not ITableMetadata makes
            // this cast throw.
            ITableMetadata data = (ITableMetadata)this.DataContext;

            if (data == null)
            {
                return;
            }

            this.XAxisAccident.Values = data.DevPeriods;
            this.XAxisAccident.FormatString = "Development Period";
        }

        void SetYAxes()
        {
            // The bound starts at 1.0, so the axis is never narrower than ±1.1; residuals from
            // -2.5 to 1.8 give 2.5 and an axis of ±2.75.
            double r = 1.0;
            var datasets = new[] { _residuals.ByDevPeriod };
            foreach (GraphPointCollection gpc in datasets)
            {
                Range range = gpc.GetRange(new PropertyPath("Y"));
                double newR = Math.Max(Math.Abs(range.Max), Math.Abs(range.Min));

                if (newR > r)
                    r = newR;
            }

            // Adds a 10% margin so the most extreme point does not sit on the axis edge.
            r *= 1.1;
            this.YAxis.Maximum = r;
            this.YAxis.Minimum = -r;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                this.InitializeFromDataContext();
            }
        }

        void InitializeFromDataContext()
        {

        }

        void AdjustVerticalAxis(GraphPointCollection byDevPeriod)
        {
            // Unlike SetYAxes, this applies no minimum of 1; residuals from -0.5 to 0.3 give an
            // axis of ±0.55.
            Range r = byDevPeriod.GetRange(new PropertyPath("Y"));

            double m = Math.Max(Math.Abs(r.Min), Math.Abs(r.Max)) * 1.1;

            this.YAxis.Minimum = -m;
            this.YAxis.Maximum = m;
        }

        void ClearSelections()
        {
            // Every displayed bar is repainted white and both endpoints are reset.
            _selections.Clear();

            var selections = Behaviors.GlmChartParamBehavior.GetGlmChartParamColumns(this);
            foreach (Rectangle rect in selections)
            {
                this.SetBarFill(rect, false);
            }

            this.startSelection = null;
            this.endSelection = null;
        }

        /// <summary>
        /// If the start cursor is not null, and the end cursor is not null,
        /// select the columns found between the cursors. 
        /// 
        /// If the start cursor is not null, but the end cursor IS null,
        /// select just the bar highlighted by the start cursor.
        /// </summary>
        void UpdateSelections()
        {
            // Bars are walked in display order. The first endpoint met turns filling on, and the
            // fill stays on through the bar where the other endpoint is met. This makes a backward
            // drag work too: with the start on bar 5 and the end on bar 2, bars 2 to 5 are filled.
            var selections = Behaviors.GlmChartParamBehavior.GetGlmChartParamColumns(this);

            Boolean selectBars = false;
            var tmpSelections = new List<Rectangle>();

            Func<Rectangle,Boolean> isSelected = r => tmpSelections.Contains(r);

            tmpSelections.Add(startSelection);
            // With no end, the start bar is added twice, so that one bar both opens and closes the
            // run and only it is filled.
            tmpSelections.Add(endSelection != null ? endSelection : startSelection);

            foreach (Rectangle rect in selections)
            {
                if (!selectBars && isSelected(rect))
                {
                    selectBars = true;
                    tmpSelections.Remove(rect);
                }

                // Bars outside the run are set white, which clears fills left by an earlier drag.
                SetBarFill(rect, selectBars);

                if (selectBars && isSelected(rect))
                {
                    selectBars = false;
                    tmpSelections.Remove(rect);
                }
            }
        }

        bool DoSelection(object sender, MouseEventArgs e, bool isSelectionStarted)
        {
            var retval = false;
            // The point is taken relative to the sender, and the hit test then runs over this
            // control's visual tree.
            Point point = e.GetPosition((UIElement)sender);

            VisualTreeHelper.HitTest(
                this,
                null,
                ResultCallback,
                new PointHitTestParameters(point));

            // This local callback writes to retval and reads isSelectionStarted. It only acts on
            // Rectangles tagged "ColumnBar" and stops at the first one it finds.
            HitTestResultBehavior ResultCallback(HitTestResult result)
            {
                if (result.VisualHit.GetType() == typeof(Rectangle))
                {
                    Rectangle rect = (Rectangle)result.VisualHit;

                    if (rect.Tag as string == "ColumnBar")
                    {
                        Boolean selectionChanged = false;
                        // A press starts again from scratch: ClearSelections also nulls
                        // endSelection, so only the start bar is filled.
                        if (isSelectionStarted)
                        {
                            ClearSelections();
                            selectionChanged = true;

                            startSelection = rect;
                        }
                        else if (endSelection != rect)
                        {
                            // Moving over the bar that is already the end does not trigger a
                            // repaint.
                            selectionChanged = true;

                            endSelection = rect;
                        }

                        if (selectionChanged)
                        {
                            UpdateSelections();
                        }

                        // True only when a bar was hit; the press handler uses this to decide
                        // whether to capture the mouse.
                        retval = true;

                        // Stop enumerating
                        return HitTestResultBehavior.Stop;
                    }
                }

                // Continue enumerating
                return HitTestResultBehavior.Continue;
            }

            return retval;
        }

        void ExposurePeriodResidualPlot_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DoSelection(sender, e, true))
            {
                // A press that misses every bar neither captures the mouse nor starts a drag.
                this.CaptureMouse();
                this.mouseDown = true;
            }
        }

        void ExposurePeriodResidualPlot_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                this.DoSelection(sender, e, false);
            }
        }

        void ExposurePeriodResidualPlot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on every release, even with no drag in progress; the range is then recomputed
            // to enable or disable NewButton.
            mouseDown = false;
            this.ReleaseMouseCapture();
            GlmColumnsRange selectionRange = this.GetSelectionRange();
            NewButton.IsEnabled = selectionRange.IsValid;
        }

        GlmColumnsRange GetSelectionRange()
        {
            // Returns 1-based column positions. Dragging from bar 3 to bar 6, or from 6 back to 3,
            // gives (3,6); a single bar gives (i,i); no selection leaves (0,0).
            Func<Rectangle, Boolean> isSelected = r => r == startSelection || r == endSelection;

            GlmColumnsRange range = new GlmColumnsRange(0, 0);
            var displayedColumns = Behaviors.GlmChartParamBehavior.GetGlmChartParamColumns(this);
            if (displayedColumns != null)
            {
                var startSet = false;
                // i counts from 1 for the range while the list is read at i - 1.
                for (Int32 i = 1; i <= displayedColumns.Count; i++)
                {
                    var rect = displayedColumns[i - 1] as Rectangle;
                    if (isSelected(rect))
                    {
                        if (!startSet)
                        {
                            range = new GlmColumnsRange(i, i);
                        }
                        else
                        {
                            range = new GlmColumnsRange(range.StartIndex, i);
                            break;
                        }
                        startSet = true;
                    }
                }
            }
            return range;
        }

        void SetBarFill(Rectangle rect, Boolean isSelected)
        {
            rect.Fill = isSelected
                ? Brushes.Aqua
                : Brushes.White;
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            // Segment may be null; the dialog still opens with an empty GLM string, but its result
            // is then discarded.
            var segment = (this.DataContext as ICanGetSegment)?.Segment;

            // The project's numbers of development and exposure periods are handed to the
            // parameter view model.
            int nDevPer = ObjectManager.Instance.ProjectStructure.NumDevPeriods;
            int nAccPer = ObjectManager.Instance.ProjectStructure.NumExpPeriods;
            
            var glmparamVM = new GlmAddParameterVM(
                segment?.GLM?.ModelOptions?.GlmString ?? string.Empty, 
                GlmGraphSource.Average, 
                GetSelectionRange(), 
                nDevPer,
                nAccPer);
            var dialog = new ContentItems.Options.GLM_AddParameter()
            {
                DataContext = glmparamVM
            };


            var res = dialog.ShowDialog();
            // Only an explicit true result from the dialog applies the parameter.
            if (res.HasValue && res == true)
            {
                if (segment != null)
                {
                    string newParamString = segment.GLM.ModelOptions.GlmString;
                    
                    // New parameters are separated from the existing text by a single space.
                    if(!string.IsNullOrEmpty(newParamString))
                    {
                        newParamString += " " + glmparamVM.ParameterString;
                    }
                    else
                    {
                        newParamString = glmparamVM.ParameterString;
                    }

                    segment.GLM.ModelOptions.GlmString = newParamString;
                    // Raised on the residual view model's notification request so that the view
                    // can show a confirmation.
                    _residuals.NotifyParameterAdded.Raise(new global::Prism.Interactivity.InteractionRequest.Notification()
                    {
                        Title = "GLM Parameterization",
                        Content = "Parameter has been added."
                    });
                }
            }
        }

        private void QuickAddButton_Click(object sender, RoutedEventArgs e)
        {
            var msgBoxRes = MessageBox.Show(
                    "Are you sure you want to add a Level/Constant parameter to every column?",
                    "Quick Add",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
            if (msgBoxRes == MessageBoxResult.No)
            {
                return;
            }

            // Reached only after the user answers Yes; a missing segment then returns without
            // changes.
            var segment = (this.DataContext as ICanGetSegment)?.Segment;
            if (segment == null)
                return;

            // One parameter is built per displayed column, numbered from 1 as in
            // GetSelectionRange.
            int columnCount = Behaviors.GlmChartParamBehavior.GetGlmChartParamColumns(this).Count;

            for (var col = 1; col <= columnCount; col++)
            {
                var glmparamVM = new GlmQuickAddParameterVM(
                    GlmGraphSource.Average,
                    col);

                // The string is read again on each pass because the previous column may just have
                // appended to it.
                string currentParamString = segment.GLM.ModelOptions.GlmString;

                // A column is skipped when its parameter text already appears in the string, so
                // repeated quick adds do not duplicate entries.
                if (currentParamString == null || !currentParamString.Contains(glmparamVM.ParameterString))
                {
                    if (!string.IsNullOrEmpty(currentParamString))
                    {
                        currentParamString += " " + glmparamVM.ParameterString;
                    }
                    else
                    {
                        currentParamString = glmparamVM.ParameterString;
                    }

                    segment.GLM.ModelOptions.GlmString = currentParamString;
                }
            }
        }
    }
}
