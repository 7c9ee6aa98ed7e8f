/*
 * Shows GLM residuals against calendar-period dates in a chart whose vertical axis stays symmetric
 * around zero, and lets the user select a run of column bars from which to build GLM parameters.
 * Each DataContext change rewires the control: it drops change notifications from the old data
 * set, points the chart view model at the new one, refreshes the axis labels, and binds a
 * "MeanData1" source that follows the "Before"/"After" visual state. A mouse down on a bar starts
 * a selection, moving with the button held extends it, and mouse up turns the marked bars into a
 * 1-based column range that decides whether the New button is enabled. The New and Quick Add
 * buttons append parameter strings to the segment model's GLM string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.Views.Behaviors;
using Solrotec.LossReserving.UI.Views.ContentItems.Options;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Graphs
{
    public partial class CalendarPeriodResidualPlot : Solrotec.LossReserving.UI.Controls.GraphView
    {
        private ObservableCollection<Rectangle> _selections = new ObservableCollection<Rectangle>();
        /// <summary>
        /// View model the chart binds to: its Data follows this control's DataContext and its State
        /// follows the visual state.
        /// </summary>
        private GlmResidualGraphVM _residuals = new GlmResidualGraphVM();

        public CalendarPeriodResidualPlot() : base()
        {
            InitializeComponent();
            SizeToContentPanel = LayoutRoot;
            // The chart binds to the private view model rather than inheriting the control's
            // DataContext, so the raw data set only reaches the chart through _residuals.Data.
            ExposurePeriodChart.DataContext = _residuals;
            // The tunnelling PreviewMouseDown lets a bar selection start before child elements
            // handle the press.
            this.PreviewMouseDown += ExposurePeriodResidualPlot_PreviewMouseDown;
            this.MouseMove += ExposurePeriodResidualPlot_MouseMove;
            this.MouseUp += ExposurePeriodResidualPlot_MouseUp;
        }

        private void OnSourceDataChanged(object sender, PropertyChangedEventArgs e)
        {
            // Axis and label updates touch UI elements, so they are queued on the control's
            // dispatcher instead of running inside the change notification.
            Dispatcher.BeginInvoke(() =>
            {
                SetYAxes();
                SetLabels();
            });
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers of the previous helper are detached before a new helper replaces it further
            // down.
            helper?.DetachAll();

            base.OnDataContextChanged(sender, e);
            graphdata = GraphDataObject.GetInstance(DataContext);
            // Unsubscribing keeps a replaced data set from still triggering axis and label
            // refreshes on this control.
            if (e.OldValue is IGlmResidualGraphDataSet old) old.PropertyChanged -= OnSourceDataChanged;
            var dat = DataContext as IGlmResidualGraphDataSet;
            _residuals.Data = dat;
            if (dat != null)
            {
                dat.PropertyChanged += OnSourceDataChanged;
            }

            SetLabels();

            helper = new GraphHelper(Resources);

            SetGraphData(graphdata, helper, dat);

            // Quick Add needs a residual grid with more than one entry in each dimension, so a
            // grid with LengthX of 1 disables it.
            QuickAddButton.IsEnabled = graphdata != null &&
                                       graphdata.GlmResPlots1 != null &&
                                       graphdata.GlmResPlots1.LengthX > 1 &&
                                       graphdata.GlmResPlots1.LengthY > 1;
        }

        private void SetGraphData(GraphDataObject graphdata, GraphHelper helper, IGlmResidualGraphDataSet vm)
        {
            // With no graph data, no "MeanData1" source is set and the axes are left as they are.
            if (graphdata == null) return;
            // The selector picks the series by visual state, and any state name other than
            // "Before" or "After" throws InvalidOperationException.
            helper.SetDataSource("MeanData1",
                ps => ps.StateName == "Before"
                    ? graphdata.MeanResidPriorToHeteroCalr
                    : ps.StateName == "After"
                        ? graphdata.MeanResidAfterHeteroCalr
                        : throw new InvalidOperationException());

            SetYAxes();

        }

        public override void WindowClosed(object sender, EventArgs e)
        {
            helper?.DetachAll();
            if (graphdata != null) NotifyEventManager.Detach(graphdata.GlmResPlots1, this);
            base.WindowClosed(sender, e);
        }

        protected override void GoToState(string stateName)
        {
            base.GoToState(stateName);

            _residuals.State = stateName;
            // Any other state keeps the current axis title.
            switch (stateName)
            {
                case "Before":
                    YAxis.Title = "Pearson Residuals";
                    break;
                case "After":
                    YAxis.Title = "Deviance Residuals";
                    break;
            }

            // The axes are recomputed after the new state has been passed to _residuals.
            SetYAxes();
        }

        private void SetLabels()
        {
            // This is a direct cast, so a non-null DataContext that does not implement
            // ITableMetadata throws InvalidCastException. A null DataContext simply returns.
            var meta = (ITableMetadata)DataContext;
            if (meta == null) return;

            XAxisAccident.Values = meta.CalSerialDates;
            var expfmt = meta.ExpFormatString;
            XAxisAccident.FormatString = expfmt;
        }

        private void SetYAxes()
        {
            // Starting at 1.0 sets a floor on the axis: residuals all within ±0.6 still give an
            // axis of ±1.1.
            var max = 1.0;

            foreach (var s in new[] {_residuals.ByPayPeriod})
            {
                var range = s.GetRange(new PropertyPath("Y"));
                // The larger absolute value is used, so a range of -2.5 to 1.8 gives 2.5, which
                // becomes an axis of ±2.75 after the 10% margin below.
                var localMax = Math.Max(Math.Abs(range.Max), Math.Abs(range.Min));
                if (localMax > max)
                    max = localMax;
            }

            max *= 1.1;
            YAxis.Maximum = max;
            YAxis.Minimum = -max;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
                InitializeFromDataContext();

        }

        private void InitializeFromDataContext()
        {
        }

        /// <summary>
        /// Adjusts the vertical to have a magnitude that is 110% of the largest residual so that the largest residual can be seen
        /// </summary>
        private void AdjustVerticalAxis(GraphPointCollection byDevPeriod)
        {
            // This version has no 1.0 floor, so the magnitude is exactly 1.1 times the largest
            // absolute residual.
            var range = byDevPeriod.GetRange(new PropertyPath("Y"));
            var max = Math.Max(Math.Abs(range.Min), Math.Abs(range.Max)) * 1.1;
            YAxis.Minimum = -max;
            YAxis.Maximum = max;
        }

        #region Bars Management
        private Rectangle startSelection;
        private Rectangle endSelection; // The caller can either continuously move the mouse or click columns to make selections. The difference is largely moot, because we simply duplicate the range.
        /// <summary>
        /// True only between a mouse down that hit a bar and the next mouse up. Mouse moves only
        /// extend the selection while it is set.
        /// </summary>
        private bool mouseDown = false;
        private GraphDataObject graphdata;
        private GraphHelper helper;

        private void ClearSelections()
        {
            _selections.Clear();
            // Every bar is repainted white, because selected bars are marked only by their fill.
            foreach (Rectangle r in GlmChartParamBehavior.GetGlmChartParamColumns(this)) SetBarFill(r, false);
            startSelection = endSelection = null;
        }

        private void UpdateSelections()
        {
            var planes = GlmChartParamBehavior.GetGlmChartParamColumns(this);
            var isSelected = false;
            // With no end yet, the start is listed twice, so the walk below both opens and closes
            // on the same bar and marks just that one.
            var tmpSelections = new List<Rectangle>() {startSelection, endSelection ?? startSelection};
            bool predicate(Rectangle r) => tmpSelections.Contains(r);

            foreach (Rectangle r in planes)
            {
                // Walking the bars in display order, the first listed bar reached opens the
                // selection whether it was the start or the end. For example, with start at bar 4
                // and end at bar 1, bar 1 opens it, bars 2 and 3 fill, and bar 4 closes it through
                // the next check.
                if (!isSelected && predicate(r)) { isSelected = true; tmpSelections.Remove(r); }
                SetBarFill(r, isSelected);
                // This check runs after the fill so that the closing bar is itself painted as
                // selected.
                if (isSelected && predicate(r)) { isSelected = false; tmpSelections.Remove(r); }
            }
        }

        private bool DoSelection(object sender, MouseEventArgs e, bool isSelectionStarted)
        {
            var retval = false;
            var pt = e.GetPosition((UIElement) sender);
            // Every visual under the point is visited until a "ColumnBar" rectangle is found. Hits
            // on anything else, such as axes, continue the search.
            VisualTreeHelper.HitTest(this, null, result =>
            {
                if(result.VisualHit is Rectangle r)
                {
                    if(r.Tag as string == "ColumnBar")
                    {
                        var modified = false;
                        // A press always starts a new selection from scratch, while a drag only
                        // changes the end bar. Repaints are skipped when the drag stays on the
                        // same bar.
                        if(isSelectionStarted) 
                        { 
                            ClearSelections(); 
                            modified = true; 
                            startSelection = r; }
                        else if(endSelection != r) 
                        { 
                            modified = true; endSelection = r; }

                        if(modified)
                        {
                            UpdateSelections();
                        }

                        // Reports that a bar was hit, so a press that misses every bar neither
                        // captures the mouse nor clears the current selection.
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
            if(DoSelection(sender, e, true))
            {
                // Capturing the mouse keeps MouseMove and MouseUp arriving here even when the
                // pointer leaves the control mid-drag.
                CaptureMouse();
                mouseDown = true;
            }
        }

        private void ExposurePeriodResidualPlot_MouseMove(object sender, MouseEventArgs e)
        {
            if(mouseDown)
            {
                DoSelection(sender, e, false);
            }
        }

        private void ExposurePeriodResidualPlot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseDown = false;
            // The selection stays painted after release, and only the New button state is derived
            // from it here.
            ReleaseMouseCapture();
            var rng = GetSelectionRange();

            NewButton.IsEnabled = rng.IsValid;
        }

        private GlmColumnsRange GetSelectionRange()
        {
            bool predicate(Rectangle r) => startSelection == r || endSelection == r;
            // (0,0) is returned when no bar matches.
            var retval = new GlmColumnsRange(0, 0);

            var planes = GlmChartParamBehavior.GetGlmChartParamColumns(this);
            if(planes != null)
            {
                bool found = false;
                // Indices are 1-based: bar i sits at planes[i - 1].
                for(int i = 1; i <= planes.Count; i++)
                {
                    var rect = planes[i - 1] as Rectangle;
                    if(predicate(rect))
                    {
                        if(!found)
                        {
                            // The first match fixes the start and the second closes the range.
                            // Bars at positions 5 and 2 therefore give (2,5) whichever was pressed
                            // first, and a single bar at position 3 gives (3,3).
                            retval = new GlmColumnsRange(i, i);
                        }
                        else
                        {
                            retval = new GlmColumnsRange(retval.StartIndex, i);
                            break;
                        }
                        found = true;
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
            var wrapper = DataContext as ICanGetSegment;
            var model = wrapper?.Segment;
            int numDevPeriods = ObjectManager.Instance.ProjectStructure.NumDevPeriods;
            int numExpPeriods = ObjectManager.Instance.ProjectStructure.NumExpPeriods;
            // The dialog is seeded with the current GLM string (empty if the model, GLM or options
            // are missing), the residual source, the selected range and the project's period
            // counts.
            var addParamVM = new GlmAddParameterVM(model?.GLM?.ModelOptions?.GlmString ?? string.Empty, GlmGraphSource.Residual, GetSelectionRange(), numDevPeriods, numExpPeriods);

            var dlg = new GLM_AddParameter() { DataContext = addParamVM };
            var result = dlg.ShowDialog();

            // The string is only changed when the dialog returns true and a segment model exists.
            // Cancelling leaves it untouched.
            if(result is true && model != null)
            {
                var parmString = model.GLM.ModelOptions.GlmString;
                // A space separates the new parameter from any existing text. An empty string
                // takes the parameter alone, with no leading space.
                if(!string.IsNullOrEmpty(parmString))
                {
                    parmString += " " + addParamVM.ParameterString;
                }
                else
                {
                    parmString = addParamVM.ParameterString;
                }

                model.GLM.ModelOptions.GlmString = parmString;
                _residuals.NotifyParameterAdded.Raise(new global::Prism.Interactivity.InteractionRequest.Notification { Title = "GLM Parameterization", Content = "Parameter has been added." });
            }
        }

        private void QuickAddButton_Click(object sender, RoutedEventArgs e)
        {
            var answer = MessageBox.Show("Are you sure you want to add a Level/Constant parameter to every column?", "Quick Add", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer == MessageBoxResult.No) return;

            var wrapper = DataContext as ICanGetSegment;
            var model = wrapper?.Segment;
            if (model == null) return;
            // One quick-add parameter is built per column bar, numbered 1 to the bar count.
            var range = GlmChartParamBehavior.GetGlmChartParamColumns(this).Count;
            for (int i = 1; i <= range; i++)
            {
                var paramVM = new GlmQuickAddParameterVM(GlmGraphSource.Residual, i);
                var paramString = paramVM.ParameterString;

                // The GLM string is read again on each pass so that parameters added earlier in
                // the loop are kept and checked against.
                var fullParm = model.GLM.ModelOptions.GlmString;
                // A parameter already contained anywhere in the GLM string, as a substring, is not
                // added again.
                if (!fullParm.Contains(paramString))
                {
                    if (!string.IsNullOrEmpty(fullParm))
                    {
                        fullParm += " " + paramVM.ParameterString;
                    }
                    else
                    {
                        fullParm = paramVM.ParameterString;
                    }

                    model.GLM.ModelOptions.GlmString = fullParm;
                }
            }
        }
        #endregion
    }
}
