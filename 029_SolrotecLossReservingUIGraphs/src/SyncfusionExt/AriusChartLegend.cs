/*
 * Extends the chart legend to raise an event after each items change. It also measures itself
 * against half of the available height or width, depending on its dock side.
 */
using System.Collections.Specialized;
using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    public class AriusChartLegend : ChartLegend
    {
        #region Overrides from ChartLegend
        public event NotifyCollectionChangedEventHandler ItemsCollectionChanged;
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ItemsCollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// For example, when docked at Top with 400 available height, the legend is measured
        /// against 200. Other dock positions pass the constraint through unchanged.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size desired = constraint;
            switch (DockPosition)
            {
                case ChartDock.Top:
                case ChartDock.Bottom:
                    desired.Height = constraint.Height * 0.5;
                    break;
                case ChartDock.Left:
                case ChartDock.Right:
                    desired.Width = constraint.Width * 0.5;
                    break;
                default:
                    break;
            }
            return base.MeasureOverride(desired);
        }
        #endregion
    }
}
