using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// A view of graphs whose point sets change with a state (e.g. residuals "Before" and "After"
    /// an adjustment): a radio button whose content names a state switches every
    /// TransitioningGraphData of the view to it, and StateTitle shows the state's title.
    /// </summary>
    public class GraphView : View
    {
        public static readonly DependencyProperty StateTitleProperty = DependencyProperty.Register(
            "StateTitle", typeof(string), typeof(GraphView), new PropertyMetadata(null));

        /// <summary>
        /// The graph data switched by GoToState; when not set, the view's resources are used.
        /// </summary>
        protected List<TransitioningGraphData> _allData;

        /// <summary>
        /// The title of the current state, from StateToTitle.
        /// </summary>
        public string StateTitle
        {
            get { return (string)GetValue(StateTitleProperty); }
            set { SetValue(StateTitleProperty, value); }
        }

        /// <summary>
        /// Gives every chart of the view the data context its series bind to (the view's own
        /// data context stays the table it shows).
        /// </summary>
        protected void SetContextForCharts(object context)
        {
            foreach (var chart in LogicalDescendants(this).OfType<FrameworkElement>().Where(IsChart))
            {
                chart.DataContext = context;
            }
        }

        protected virtual void GoToState(string stateName)
        {
            var data = _allData ?? Resources.Values.OfType<TransitioningGraphData>().ToList();
            foreach (var graphData in data)
            {
                graphData.GoToState(stateName);
            }
            StateTitle = StateToTitle(stateName);
        }

        protected virtual string StateToTitle(string stateName)
        {
            return stateName;
        }

        /// <summary>
        /// The state buttons of the view's XAML: the checked button's content names the state.
        /// </summary>
        protected void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var state = (sender as ContentControl)?.Content?.ToString();
            if (!string.IsNullOrEmpty(state))
            {
                GoToState(state);
            }
        }

        private static bool IsChart(FrameworkElement element)
        {
            for (var type = element.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == "System.Windows.Controls.DataVisualization.Charting.Chart")
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<DependencyObject> LogicalDescendants(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                yield return child;
                foreach (var descendant in LogicalDescendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
