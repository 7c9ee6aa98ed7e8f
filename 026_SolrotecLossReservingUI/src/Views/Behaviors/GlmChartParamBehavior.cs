using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    /// <summary>
    /// The column bars of a GLM residual plot: the rectangles tagged "ColumnBar" in the plot's
    /// visual tree, in tree order (the order the chart lays the columns out, left to right).
    /// </summary>
    public static class GlmChartParamBehavior
    {
        public const string ColumnBarTag = "ColumnBar";

        public static IList<DependencyObject> GetGlmChartParamColumns(DependencyObject element)
        {
            var columns = new List<DependencyObject>();
            Collect(element, columns);
            return columns;
        }

        private static void Collect(DependencyObject parent, List<DependencyObject> columns)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Rectangle rectangle && Equals(rectangle.Tag, ColumnBarTag))
                    columns.Add(rectangle);
                else
                    Collect(child, columns);
            }
        }
    }
}
