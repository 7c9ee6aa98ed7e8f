/*
 * Attached properties that fit a chart LinearAxis range to the Y values of a GraphData object.
 * SymmetricAxis centres the range on zero, and StandardAxis spans the data's minimum to its
 * maximum. Setting either subscribes to the data's PropertyChanged and keeps that handler in a
 * private attached property, so it can be removed when the value is replaced. Each change
 * recomputes the range on the dispatcher. The range is padded by the data span matching
 * PointHeight pixels, so points at the extremes stay inside the plot area.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public static class GraphManager
    {
        public static readonly DependencyProperty SymmetricAxisProperty = DependencyProperty.RegisterAttached(
            "SymmetricAxis",
            typeof(object),
            typeof(GraphManager),
            new PropertyMetadata(OnSymmetricAxisChanged));

        public static readonly DependencyProperty StandardAxisProperty = DependencyProperty.RegisterAttached(
            "StandardAxis",
            typeof(object),
            typeof(GraphManager),
            new PropertyMetadata(OnStandardAxisChanged));

        /// <summary>
        /// Holds the handler added for the current SymmetricAxis data so it can be detached later.
        /// StandardHandler does the same for StandardAxis, so both can be attached to one axis
        /// without clashing.
        /// </summary>
        private static readonly DependencyProperty SymmetricHandlerProperty = DependencyProperty.RegisterAttached(
            "SymmetricHandler",
            typeof(PropertyChangedEventHandler),
            typeof(GraphManager),
            new PropertyMetadata(null));

        private static readonly DependencyProperty StandardHandlerProperty = DependencyProperty.RegisterAttached(
            "StandardHandler",
            typeof(PropertyChangedEventHandler),
            typeof(GraphManager),
            new PropertyMetadata(null));

        /// <summary>
        /// Pixels reserved for a plotted point. Padding is this share of the plot height applied to
        /// the data span.
        /// </summary>
        private const double PointHeight = 4;

        public static void SetSymmetricAxis(DependencyObject o, object value)
        {
            o.SetValue(SymmetricAxisProperty, value);
        }

        public static object GetSymmetricAxis(DependencyObject o)
        {
            return o.GetValue(SymmetricAxisProperty);
        }

        private static void OnSymmetricAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AdjustAxis(d, e, delegate (LinearAxis axis, double max, double min, double axisPadding)
            {
                // Example: max 30, min -50 and padding 2 give 50 + 2 = 52, so the axis runs from
                // -52 to 52.
                double rangeMax = Math.Max(Math.Abs(max), Math.Abs(min)) + axisPadding;
                axis.Maximum = rangeMax;
                axis.Minimum = -1 * rangeMax;
            });
        }

        public static void SetStandardAxis(DependencyObject o, object value)
        {
            o.SetValue(StandardAxisProperty, value);
        }

        public static object GetStandardAxis(DependencyObject o)
        {
            return o.GetValue(StandardAxisProperty);
        }

        private static void OnStandardAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AdjustAxis(d, e, delegate (LinearAxis axis, double max, double min, double axisPadding)
            {
                // Example: max 30, min -50 and padding 2 give an axis from -52 to 32.
                axis.Maximum = max + axisPadding;
                axis.Minimum = min - axisPadding;
            });
        }

        private static void AdjustAxis(DependencyObject d, DependencyPropertyChangedEventArgs e, Action<LinearAxis, double, double, double> action)
        {
            // The cast throws if either property is attached to anything other than a LinearAxis.
            LinearAxis axis = (LinearAxis)d;
            DependencyProperty handlerProperty = e.Property == SymmetricAxisProperty ? SymmetricHandlerProperty : StandardHandlerProperty;
            // Unsubscribes from the previous GraphData first, so replaced data no longer drives
            // this axis.
            if (e.OldValue is GraphData oldGd && d.GetValue(handlerProperty) is PropertyChangedEventHandler oldHandler)
            {
                oldGd.PropertyChanged -= oldHandler;
                d.ClearValue(handlerProperty);
            }
            if (e.NewValue is GraphData gd)
            {
                Action dataChange = delegate ()
                {
                    var points = gd.GetAllData();
                    // Empty data leaves the axis range unchanged.
                    if (points.Count > 0)
                    {
                        double max = points.Max(r => r.Y);
                        double min = points.Min(r => r.Y);

                        // Pixel coordinate of the range maximum, used as the plot height. It is
                        // NaN until the axis has been laid out.
                        double plotAreaHeight = axis.GetPlotAreaCoordinate(((IRangeAxis)axis).Range.Maximum).Value;
                        double axisPadding = double.NaN;
                        // Before layout, the range is applied at once with zero padding, and a
                        // second attempt is queued. That attempt reads the height again and
                        // reapplies the range with padding if the result is then a number.
                        if (double.IsNaN(plotAreaHeight))
                        {
                            d.Dispatcher.BeginInvoke(delegate
                            {
                                plotAreaHeight = axis.GetPlotAreaCoordinate(((IRangeAxis)axis).Range.Maximum).Value;
                                // Example: plot height 200 and span 80 give 4 / 200 * 80 = 1.6
                                // data units, which is 4 pixels on screen.
                                axisPadding = (PointHeight / plotAreaHeight) * (max - min);
                                if (!double.IsNaN(axisPadding))
                                    action(axis, max, min, axisPadding);
                            });
                            axisPadding = 0;
                        }
                        else
                        {
                            axisPadding = (PointHeight / plotAreaHeight) * (max - min);
                        }

                        action(axis, max, min, axisPadding);
                    }
                };

                // The first computation is queued instead of run inline, so it runs after the work
                // currently on the UI thread.
                d.Dispatcher.BeginInvoke(delegate
                {
                    dataChange();
                });

                // Every data change queues a recomputation through the axis dispatcher, so the
                // axis is updated on its own thread whichever thread raised the event.
                PropertyChangedEventHandler handler = (c, p) =>
                {
                    d.Dispatcher.BeginInvoke(delegate
                    {
                        dataChange();
                    });
                };
                gd.PropertyChanged += handler;
                d.SetValue(handlerProperty, handler);
            }
        }
    }
}
