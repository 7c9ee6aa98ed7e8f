// Stand-in for Syncfusion's grid comment and tooltip services (GridCommentService,
// GridTooltipService; Syncfusion.Grid.Wpf, not served): the switches attached to a grid. The
// stand-in draws no comment marks or tooltips; Dispose takes the switches off a grid.
using System.Windows;

namespace Syncfusion.Windows.Controls.Grid
{
    public static class GridCommentService
    {
        public static readonly DependencyProperty ShowCommentProperty = DependencyProperty.RegisterAttached(
            "ShowComment", typeof(bool), typeof(GridCommentService), new PropertyMetadata(false));

        /// <summary>Whether the grid shows its cells' comments.</summary>
        public static bool GetShowComment(DependencyObject grid)
        {
            return (bool)grid.GetValue(ShowCommentProperty);
        }

        public static void SetShowComment(DependencyObject grid, bool value)
        {
            grid.SetValue(ShowCommentProperty, value);
        }

        public static void Dispose(DependencyObject grid)
        {
            grid.ClearValue(ShowCommentProperty);
        }
    }

    public static class GridTooltipService
    {
        public static readonly DependencyProperty ShowTooltipsProperty = DependencyProperty.RegisterAttached(
            "ShowTooltips", typeof(bool), typeof(GridTooltipService), new PropertyMetadata(false));

        /// <summary>Whether the grid shows its cells' tooltips.</summary>
        public static bool GetShowTooltips(DependencyObject grid)
        {
            return (bool)grid.GetValue(ShowTooltipsProperty);
        }

        public static void SetShowTooltips(DependencyObject grid, bool value)
        {
            grid.SetValue(ShowTooltipsProperty, value);
        }

        public static void Dispose(DependencyObject grid)
        {
            grid.ClearValue(ShowTooltipsProperty);
        }
    }
}
