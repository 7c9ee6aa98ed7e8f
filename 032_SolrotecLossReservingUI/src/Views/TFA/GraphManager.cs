/*
 * Lets the user change chart values with the mouse. A left press on a data point whose Tag is a
 * DataPointTag selects it. Mouse moves then set its Y value from the pointer, and release writes
 * the value back through UpdateYValue. A right press marks the point's tag as excluded. The
 * selected point is the only state shared between the three handlers, and the chart area
 * "ChartArea1" and series "Series1" must exist.
 */
using System;
using System.Linq;

using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;

namespace Solrotec.LossReserving.UI.Views.TFA
{
    public class GraphManager
    {
        public Chart Chart { get; private set; }

        public GraphManager(Chart chart)
        {
            Chart = chart;
            Chart.MouseDown += Chart_MouseDown;
            Chart.MouseMove += Chart_MouseMove;
            Chart.MouseUp += Chart_MouseUp;
        }


        private void Chart_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Without a selection, releasing the button does nothing. The tag is updated only
            // here, so during a drag only the chart point holds the new value.
            if (_selectedPoint != null)
            {
                DataPointTag dtag = _selectedPoint.Tag as DataPointTag;
                if (dtag != null)
                    dtag.UpdateYValue(_selectedPoint.YValues[0]);

                _selectedPoint.IsValueShownAsLabel = false;
                _selectedPoint = null;
                Chart.Invalidate();
                Chart.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Set on a left press over a tagged point and cleared on release. Mouse moves act as a
        /// drag while it is set.
        /// </summary>
        private DataPoint _selectedPoint;

        private void Chart_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (_selectedPoint != null)
            {
                int y = e.Y;
                // Clamping the pixel row to the chart's height keeps the converted value sensible
                // when the pointer leaves the control.
                if (y < 0) y = 0;
                if (y > Chart.Size.Height - 1) y = Chart.Size.Height - 1;
                var newValue = Chart.ChartAreas["ChartArea1"].AxisY.PixelPositionToValue((float)y);
                // The value is also kept within the axis range. With an axis of 0 to 100, dragging
                // below the bottom gives 0.
                newValue = Math.Min(newValue, Chart.ChartAreas["ChartArea1"].AxisY.Maximum);
                newValue = Math.Max(newValue, Chart.ChartAreas["ChartArea1"].AxisY.Minimum);
                // For a column series a value of zero or less becomes 0.01, so a column never
                // disappears.
                if (newValue <= 0.0000 && Chart.Series["Series1"].ChartType == SeriesChartType.Column)
                    newValue = .01;
                _selectedPoint.YValues[0] = newValue;
                Chart.Invalidate();
                Chart.Update();
            }
            else
            {
                // With no drag in progress, the cursor shows a hand only while it is over a data
                // point.
                var hit = Chart.HitTest(e.X, e.Y);
                if (hit != null && hit.ChartElementType == ChartElementType.DataPoint)
                    Chart.Cursor = System.Windows.Forms.Cursors.Hand;
                else
                    Chart.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }


        private void Chart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var c = sender as Chart;
            if (c != null)
            {
                var hit = c.HitTest(e.X, e.Y, ChartElementType.DataPoint);
                if (hit.Object != null)
                {
                    DataPoint point = hit.Object as DataPoint;
                    if (point.Tag is DataPointTag)
                    {
                        if (e.Button == System.Windows.Forms.MouseButtons.Left)
                        {
                            _selectedPoint = point;
                            _selectedPoint.IsValueShownAsLabel = true;
                            Chart.Cursor = System.Windows.Forms.Cursors.SizeNS;
                        }
                        else if (e.Button == System.Windows.Forms.MouseButtons.Right)
                        {
                            ((DataPointTag)point.Tag).Exclude = true;
                        }
                    }
                }
            }
        }
    }
}
