// Stand-in for Syncfusion's SfChart (Syncfusion.UI.Xaml.Charts in Syncfusion.SfChart.WPF, not
// served): the chart, its colour model and palette, axes and legend, with the members the project
// calls. Plain WPF controls without templates: they hold their values and draw nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>
    /// A closed range of doubles; Median is its centre.
    /// </summary>
    public struct DoubleRange
    {
        public DoubleRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; }

        public double End { get; }

        public double Delta => End - Start;

        public double Median => (Start + End) / 2;
    }

    public enum ChartColorPalette
    {
        None,
        Metro,
        Custom
    }

    public enum ChartDock
    {
        Left,
        Top,
        Right,
        Bottom,
        Floating
    }

    /// <summary>
    /// The brushes series take by index; with the Custom palette they come from CustomBrushes, in
    /// turn.
    /// </summary>
    public class ChartColorModel : DependencyObject
    {
        public List<Brush> CustomBrushes { get; set; } = new List<Brush>();

        public Brush GetBrush(int index)
        {
            if (CustomBrushes == null || CustomBrushes.Count == 0 || index < 0)
                return null;
            return CustomBrushes[index % CustomBrushes.Count];
        }
    }

    /// <summary>
    /// The series of a chart, in drawing order.
    /// </summary>
    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartAxisCollection : ObservableCollection<ChartAxis>
    {
    }

    /// <summary>
    /// Base of the charts: the palette and the colour model.
    /// </summary>
    public abstract class ChartBase : Control
    {
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register(nameof(Palette), typeof(ChartColorPalette), typeof(ChartBase), new PropertyMetadata(ChartColorPalette.Metro));

        public static readonly DependencyProperty ColorModelProperty =
            DependencyProperty.Register(nameof(ColorModel), typeof(ChartColorModel), typeof(ChartBase), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ChartBase), new PropertyMetadata(null));

        public ChartColorPalette Palette
        {
            get => (ChartColorPalette)GetValue(PaletteProperty);
            set => SetValue(PaletteProperty, value);
        }

        public ChartColorModel ColorModel
        {
            get => (ChartColorModel)GetValue(ColorModelProperty);
            set => SetValue(ColorModelProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ChartAxisCollection Axes { get; } = new ChartAxisCollection();
    }

    /// <summary>
    /// The chart: its series, two axes and a legend. The axes are kept in Axes; a ChartLegend is
    /// given one item per series. Series, axes and legend are the chart's logical children, so
    /// they take its data context and the styles of its resources.
    /// </summary>
    public class SfChart : ChartBase
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart), new PropertyMetadata(null));

        public static readonly DependencyProperty PrimaryAxisProperty =
            DependencyProperty.Register(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart), new PropertyMetadata(null, OnAxisChanged));

        public static readonly DependencyProperty SecondaryAxisProperty =
            DependencyProperty.Register(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart), new PropertyMetadata(null, OnAxisChanged));

        public static readonly DependencyProperty LegendProperty =
            DependencyProperty.Register(nameof(Legend), typeof(object), typeof(SfChart), new PropertyMetadata(null));

        public SfChart()
        {
            Series = new ChartSeriesCollection();
        }

        public ChartSeriesCollection Series
        {
            get => (ChartSeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public ChartAxis PrimaryAxis
        {
            get => (ChartAxis)GetValue(PrimaryAxisProperty);
            set => SetValue(PrimaryAxisProperty, value);
        }

        public ChartAxis SecondaryAxis
        {
            get => (ChartAxis)GetValue(SecondaryAxisProperty);
            set => SetValue(SecondaryAxisProperty, value);
        }

        public object Legend
        {
            get => GetValue(LegendProperty);
            set => SetValue(LegendProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SeriesProperty)
            {
                if (e.OldValue is ChartSeriesCollection oldSeries)
                {
                    oldSeries.CollectionChanged -= OnSeriesCollectionChanged;
                    foreach (var series in oldSeries)
                        Release(series);
                }
                if (e.NewValue is ChartSeriesCollection newSeries)
                {
                    newSeries.CollectionChanged += OnSeriesCollectionChanged;
                    foreach (var series in newSeries)
                        Adopt(series);
                }
                UpdateLegend();
            }
            else if (e.Property == LegendProperty)
            {
                Release(e.OldValue);
                Adopt(e.NewValue);
                UpdateLegend();
            }
        }

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var removed = e.Action == NotifyCollectionChangedAction.Reset
                ? _children.OfType<ChartSeries>().Where(s => !Series.Contains(s)).ToList()
                : (IEnumerable<object>)(e.OldItems?.Cast<object>() ?? new object[0]);
            foreach (var series in removed)
                Release(series);
            foreach (var series in e.NewItems ?? new ChartSeries[0])
                Adopt(series);
            UpdateLegend();
        }

        private readonly List<FrameworkElement> _children = new List<FrameworkElement>();

        protected override System.Collections.IEnumerator LogicalChildren => _children.GetEnumerator();

        private void Adopt(object child)
        {
            if (child is FrameworkElement element && element.Parent == null)
            {
                _children.Add(element);
                AddLogicalChild(element);
            }
        }

        private void Release(object child)
        {
            if (child is FrameworkElement element && _children.Remove(element))
                RemoveLogicalChild(element);
        }

        private void UpdateLegend()
        {
            if (Legend is ChartLegend legend)
                legend.ItemsSource = (Series ?? new ChartSeriesCollection())
                    .Select(s => new LegendItem { Series = s, Label = s.Label }).ToList();
        }

        private static void OnAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SfChart)d;
            if (e.OldValue is ChartAxis oldAxis)
            {
                chart.Axes.Remove(oldAxis);
                chart.Release(oldAxis);
            }
            if (e.NewValue is ChartAxis newAxis && !chart.Axes.Contains(newAxis))
            {
                chart.Axes.Add(newAxis);
                chart.Adopt(newAxis);
            }
        }
    }

    /// <summary>
    /// Base of the axes: header, range and zoom.
    /// </summary>
    public abstract class ChartAxis : Control
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ChartAxis), new PropertyMetadata(null));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Re-lays out the axis after a change the chart does not watch.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            InvalidateMeasure();
        }
    }

    public abstract class ChartAxisBase2D : ChartAxis
    {
        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(ChartAxisBase2D), new PropertyMetadata(1d));

        public static readonly DependencyProperty ZoomPositionProperty =
            DependencyProperty.Register(nameof(ZoomPosition), typeof(double), typeof(ChartAxisBase2D), new PropertyMetadata(0d));

        /// <summary>
        /// The visible share of the axis range: 1 shows all of it.
        /// </summary>
        public double ZoomFactor
        {
            get => (double)GetValue(ZoomFactorProperty);
            set => SetValue(ZoomFactorProperty, value);
        }

        public double ZoomPosition
        {
            get => (double)GetValue(ZoomPositionProperty);
            set => SetValue(ZoomPositionProperty, value);
        }
    }

    public abstract class RangeAxisBase : ChartAxisBase2D
    {
    }

    /// <summary>
    /// A value axis; Minimum and Maximum fix its range when set.
    /// </summary>
    public class NumericalAxis : RangeAxisBase
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));

        public double? Minimum
        {
            get => (double?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double? Maximum
        {
            get => (double?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
    }

    /// <summary>
    /// The legend: one item per series of its chart, placed at DockPosition.
    /// </summary>
    public class ChartLegend : ItemsControl
    {
        public static readonly DependencyProperty DockPositionProperty =
            DependencyProperty.Register(nameof(DockPosition), typeof(ChartDock), typeof(ChartLegend), new PropertyMetadata(ChartDock.Top));

        public ChartDock DockPosition
        {
            get => (ChartDock)GetValue(DockPositionProperty);
            set => SetValue(DockPositionProperty, value);
        }
    }

    /// <summary>
    /// One legend entry: the series it stands for and its label.
    /// </summary>
    public class LegendItem : DependencyObject
    {
        public ChartSeries Series { get; set; }

        public string Label { get; set; }
    }
}
