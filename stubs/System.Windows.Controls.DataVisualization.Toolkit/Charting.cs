// Stand-in for the WPF Toolkit's charting axes (System.Windows.Controls.DataVisualization.Charting,
// not served): a LinearAxis keeps its Minimum and Maximum, reports that range, and maps a value
// into its laid-out length. A Chart holds its axes and series as logical children (so they take
// its DataContext); a ScatterSeries keeps its ItemsSource and value paths. It draws nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>
    /// A range of values; an empty range has no data and no bounds.
    /// </summary>
    public struct Range<T> where T : IComparable
    {
        private readonly T _minimum;
        private readonly T _maximum;

        public Range(T minimum, T maximum)
        {
            if (minimum == null || maximum == null || minimum.CompareTo(maximum) > 0)
                throw new InvalidOperationException("The minimum of a range must be at most its maximum.");
            _minimum = minimum;
            _maximum = maximum;
            HasData = true;
        }

        public bool HasData { get; private set; }

        public T Minimum
        {
            get { return HasData ? _minimum : throw new InvalidOperationException("The range has no data."); }
        }

        public T Maximum
        {
            get { return HasData ? _maximum : throw new InvalidOperationException("The range has no data."); }
        }
    }

    public enum Unit
    {
        Pixels,
        Degrees
    }

    /// <summary>
    /// A length with its unit.
    /// </summary>
    public struct UnitValue
    {
        public UnitValue(double value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; private set; }

        public Unit Unit { get; private set; }

        public static UnitValue NaN()
        {
            return new UnitValue(double.NaN, Unit.Pixels);
        }
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    public interface IAxis
    {
        AxisOrientation Orientation { get; set; }
    }

    public interface IRangeAxis : IAxis
    {
        Range<IComparable> Range { get; }
    }

    public interface ISeries
    {
    }

    /// <summary>
    /// A chart: its axes and series (the content) are its logical children.
    /// </summary>
    [ContentProperty("Series")]
    public class Chart : Control
    {
        private readonly ObservableCollection<IAxis> _axes = new ObservableCollection<IAxis>();
        private readonly ObservableCollection<ISeries> _series = new ObservableCollection<ISeries>();

        public Chart()
        {
            _axes.CollectionChanged += OnChildrenChanged;
            _series.CollectionChanged += OnChildrenChanged;
        }

        /// <summary>
        /// The axes; setting the collection replaces the chart's axes with its items.
        /// </summary>
        public Collection<IAxis> Axes
        {
            get { return _axes; }
            set { Replace(_axes, value); }
        }

        public Collection<ISeries> Series
        {
            get { return _series; }
            set { Replace(_series, value); }
        }

        public object Title { get; set; }

        protected override IEnumerator LogicalChildren
        {
            get { return Axes.Cast<object>().Concat(Series.Cast<object>()).ToList().GetEnumerator(); }
        }

        private static void Replace<T>(Collection<T> target, Collection<T> items)
        {
            if (ReferenceEquals(target, items))
                return;
            var list = items == null ? new T[0] : items.ToArray();
            while (target.Count > 0)
                target.RemoveAt(target.Count - 1);
            foreach (var item in list)
                target.Add(item);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    RemoveLogicalChild(item);
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    AddLogicalChild(item);
        }
    }

    /// <summary>
    /// A series of points, one per item of ItemsSource, placed by the values its paths name.
    /// </summary>
    public class ScatterSeries : Control, ISeries
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ScatterSeries), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }
    }

    /// <summary>
    /// The label an axis shows at a numeric mark; its DataContext is the mark.
    /// </summary>
    public class NumericAxisLabel : ContentControl
    {
    }

    public class LinearAxis : Control, IRangeAxis
    {
        public bool ShowGridLines { get; set; }

        public object Title { get; set; }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double?), typeof(LinearAxis), new PropertyMetadata(null));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double?), typeof(LinearAxis), new PropertyMetadata(null));

        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public AxisOrientation Orientation { get; set; }

        /// <summary>
        /// The range set through Minimum and Maximum; without both the range has no data.
        /// </summary>
        public Range<IComparable> Range
        {
            get
            {
                if (Minimum == null || Maximum == null)
                    return new Range<IComparable>();
                return new Range<IComparable>(Minimum.Value, Maximum.Value);
            }
        }

        /// <summary>
        /// The distance of <paramref name="value"/> from the axis origin over the laid-out length;
        /// NaN before layout or without a range.
        /// </summary>
        public UnitValue GetPlotAreaCoordinate(object value)
        {
            var range = Range;
            double length = Orientation == AxisOrientation.X ? ActualWidth : ActualHeight;
            if (!range.HasData || value == null || length <= 0 || Maximum.Value == Minimum.Value)
                return UnitValue.NaN();
            double x = Convert.ToDouble(value);
            return new UnitValue((x - Minimum.Value) / (Maximum.Value - Minimum.Value) * length, Unit.Pixels);
        }
    }
}
