/*
 * Lets the user put development-period bars into numbered groups in a window and save the numbers
 * back to a table. Clicking a bar tagged "HeteroBar" toggles it in the selection. Space or the
 * Group button opens a popup filled with the next group number. OK writes that number to each
 * selected bar's DevPeriodLabel and recolours the bars by group. Save copies the labels' group
 * numbers, in DevLabels order, into row 0 of the grid view over the table's RowData7, and closing
 * with unsaved grouping asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.ObjectModel;

using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.Controls;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Graphs
{
    public partial class HeteroSelection
    {
        /// <summary>
        /// True while any bar is selected; the CollectionChanged handler in the constructor keeps
        /// it in step, and GroupSelected does nothing while it is false.
        /// </summary>
        public bool CanGroupSelected
        {
            get { return (bool)GetValue(CanGroupSelectedProperty); }
            set { SetValue(CanGroupSelectedProperty, value); }
        }
        public static readonly DependencyProperty CanGroupSelectedProperty = DependencyProperty.Register("CanGroupSelected",
            typeof(bool), typeof(HeteroSelection), new PropertyMetadata(false));

        /// <summary>
        /// Number suggested in the popup: one above the largest RowData7 value at start, then one
        /// above the last number applied.
        /// </summary>
        private int _nextGroupNum = 0;
        private ObservableCollection<Rectangle> _selections = new ObservableCollection<Rectangle>();
        /// <summary>
        /// Set when the group popup opens and cleared by Save; OnClosing asks for confirmation only
        /// while it is set.
        /// </summary>
        private bool _isDirty = false;
        private HeteroGroupColorConverter _hconverter = new HeteroGroupColorConverter();
        /// <summary>
        /// Grid view over the table's RowData7 that Save writes group numbers into.
        /// </summary>
        private IGridDataSource<double> heteroViewSource;

        public HeteroSelection()
        {
            InitializeComponent();
            PreviewMouseLeftButtonDown += HeteroSelection_PreviewMouseLeftButtonDown;
            PreviewKeyDown += HeteroSelection_PreviewKeyDown;
            _selections.CollectionChanged += (sender, e) => CanGroupSelected = (_selections.Count > 0);
            KeyDown += (sender, e) =>
            {
                // Marks Space as handled on the bubbling pass once PreviewKeyDown has used it for
                // grouping.
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                InitializeFromDataContext();
            }
        }

        private void InitializeFromDataContext()
        {
            // Any other DataContext type is ignored; the registry is set up before the Y axis is
            // scaled from the residuals by development period.
            var viewModel = DataContext as HeteroSelectionVM;
            if (viewModel == null) return;
            InitHeteroRegistry(viewModel.HeteroGroups);
            AdjustVerticalAxis(viewModel.Residuals.ByDevPeriod);
        }

        /// <summary>
        /// Symmetric about zero with 10% headroom: Y from -3 to 2 gives an axis of -3.3..3.3.
        /// </summary>
        private void AdjustVerticalAxis(GraphPointCollection byDevPeriod)
        {
            Range range = byDevPeriod.GetRange(new PropertyPath("Y"));
            var maxVal = Math.Max(Math.Abs(range.Min), Math.Abs(range.Max)) * 1.1;
            YAxis.Minimum = -maxVal;
            YAxis.Maximum = maxVal;
        }

        private void GroupSelected()
        {
            if (CanGroupSelected)
            {
                GroupNumPopup.IsOpen = true;
                // Filling and focusing the text box is queued so it runs after the popup has
                // opened.
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        GroupNumTextBox.Text = _nextGroupNum.ToString();
                        GroupNumTextBox.Focus();
                        GroupNumTextBox.SelectAll();
                    }));
                _isDirty = true;
            }
        }

        private void HeteroSelection_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the popup is closed, Space groups the selection and Escape clears it,
            // restoring the group colours. While the popup is open, Escape only closes it and the
            // selection is kept.
            if (GroupNumPopup.IsOpen == false)
            {
                if (e.Key == Key.Space)
                {
                    GroupSelected();
                }
                else if (e.Key == Key.Escape)
                {
                    // The selection is copied to a list before the bars are repainted, then the
                    // collection is cleared.
                    _selections.ToList().ForEach(a => SetBarFill(a, false));
                    _selections.Clear();
                }
            }
            else
            {
                if (e.Key == Key.Escape)
                {
                    GroupNumPopup.IsOpen = false;
                }
            }
        }

        private void HeteroSelection_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored while the group number popup is open.
            if (GroupNumPopup.IsOpen == true)
                return;

            Point pt = e.GetPosition((UIElement)sender);
            // Toggles the first rectangle tagged "HeteroBar" under the point; other hits are
            // skipped so the test continues past them.
            HitTestResultCallback callback = result =>
            {
                if (!(result.VisualHit is Rectangle))
                {
                    return HitTestResultBehavior.Continue;
                }
                Rectangle element = (Rectangle)result.VisualHit;
                if ((element.Tag as string) != "HeteroBar")
                {
                    return HitTestResultBehavior.Continue;
                }
                if (_selections.Contains(element))
                {
                    SetBarFill(element, false);
                    _selections.Remove(element);
                }
                else
                {
                    SetBarFill(element, true);
                    _selections.Add(element);
                }
                return HitTestResultBehavior.Stop;
            };
            VisualTreeHelper.HitTest(this, null, callback, new PointHitTestParameters(pt));
        }

        /// <summary>
        /// Starts from the parent of d, not d itself, and returns null when no ancestor of type T
        /// exists.
        /// </summary>
        private static T FindParent<T>(DependencyObject d) where T : DependencyObject
        {
            while ((d = VisualTreeHelper.GetParent(d)) != null)
            {
                if (d is T)
                {
                    return (T)d;
                }
            }
            return default(T);
        }
        /// <summary>
        /// Depth-first search that returns the first descendant matching both type and name, or
        /// null.
        /// </summary>
        public static T FindDescendant<T>(FrameworkElement node, string name) where T : FrameworkElement
        {
            T result = default(T);
            int childrenCount = VisualTreeHelper.GetChildrenCount(node);
            for (int i = 0; i < childrenCount; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(node, i) as FrameworkElement;
                if ((child is T) && (child.Name == name))
                {
                    result = (T)(object)child;
                }
                else
                {
                    result = FindDescendant<T>(child, name);
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
        private void InitHeteroRegistry(HeteroAdjGroupsTable table)
        {
            if (table != null)
            {
                // Called with a null table, nothing changes: the grid source and the next group
                // number stay as they were.
                heteroViewSource = Common.GridViewSource.GridViewSource.Get<double>(table, "RowData7");
                // The largest value is cast to int before adding one; for example, 2.0 gives 3 and
                // 2.7 gives 3.
                _nextGroupNum = (int)table.RowData7.Max() + 1;
            }
        }
        /// <summary>
        /// Unselected bars take the colour the converter gives for the group number on the
        /// DevPeriodLabel bound to the enclosing axis label.
        /// </summary>
        private void SetBarFill(Rectangle rect, bool isSelected)
        {
            if (isSelected)
            {
                // Set selected bar fill
                rect.Fill = Brushes.Aqua;
            }
            else
            {
                // Set fill based on the label's group number
                NumericAxisLabel parent = FindParent<NumericAxisLabel>(rect);
                DevPeriodLabel label = (DevPeriodLabel)parent.DataContext;
                SolidColorBrush brush = (SolidColorBrush)_hconverter.Convert(label.GroupNumber, typeof(SolidColorBrush), null, CultureInfo.CurrentCulture);
                rect.Fill = brush;
            }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            GroupNumPopup.IsOpen = false;
            int groupNum;
            // Text that does not parse as an int leaves the labels and the selection unchanged; a
            // valid number, say 4, is applied to every selected bar and makes 5 the next
            // suggestion.
            if (Int32.TryParse(GroupNumTextBox.Text, out groupNum))
            {
                foreach (Rectangle selection in _selections)
                {
                    NumericAxisLabel parent = FindParent<NumericAxisLabel>(selection);
                    DevPeriodLabel label = parent.DataContext as DevPeriodLabel;

                    label.GroupNumber = groupNum;
                    SetBarFill(selection, false);
                }
                _selections.Clear();
                _nextGroupNum = groupNum + 1;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            GroupNumPopup.IsOpen = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the button's Tag text; unknown tags do nothing.
            string command = (sender as Button).Tag.ToString();
            if (command == "Close")
            {
                Close();
            }
            else if (command == "Save")
            {
                Save();
            }
            else if (command == "SaveAndClose")
            {
                // Save runs before Close and clears _isDirty, so no unsaved-changes prompt
                // appears.
                Save();
                Close();
            }
            else if (command == "Group")
            {
                GroupSelected();
            }
        }

        private HeteroSelectionVM Data { get { return (HeteroSelectionVM)DataContext; } }

        /// <summary>
        /// The i-th label in DevLabels is written to column i of row 0, so DevLabels order must
        /// match the grid's column order.
        /// </summary>
        private void Save()
        {
            int i = 0;
            foreach (IGraphAxisMark mark in Data.DevLabels)
            {
                DevPeriodLabel devPeriod = (DevPeriodLabel)mark;
                heteroViewSource[0, i] = devPeriod.GroupNumber;
                i++;
            }
            _isDirty = false;
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancels the close only when there is unsaved grouping and the user answers No.
            if (_isDirty && MessageBox.Show("Are you sure you want to close?  You selections will not be saved.", "Warning", MessageBoxButton.YesNo) == MessageBoxResult.No)
                e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
