// Stand-in for the WPF Toolkit's charting axes (System.Windows.Controls.DataVisualization.Charting,
// not served): a LinearAxis keeps its Minimum and Maximum, reports that range, and maps a value
// into its laid-out length. It draws nothing.
using System;
using System.Windows.Controls;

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

    public interface IRangeAxis
    {
        Range<IComparable> Range { get; }
    }

    public class LinearAxis : Control, IRangeAxis
    {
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
