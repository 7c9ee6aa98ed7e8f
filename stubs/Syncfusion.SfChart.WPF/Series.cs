// Stand-in for Syncfusion's SfChart series (Syncfusion.UI.Xaml.Charts in Syncfusion.SfChart.WPF,
// not served): series read their points from ItemsSource through their binding paths, keep them
// (ActualData, x values, y value lists) and build plain segments and adornments from them. Nothing
// is drawn; dragging is never started here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    public enum AdornmentsPosition
    {
        Top,
        Bottom,
        TopAndBottom
    }

    /// <summary>
    /// Base of every series: the data source, the x path, the points read from them and the
    /// segments built from the points.
    /// </summary>
    public abstract class ChartSeriesBase : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeriesBase),
                new PropertyMetadata(null, (d, e) => ((ChartSeriesBase)d).OnDataSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        public static readonly DependencyProperty XBindingPathProperty =
            DependencyProperty.Register(nameof(XBindingPath), typeof(string), typeof(ChartSeriesBase),
                new PropertyMetadata(null, (d, e) => ((ChartSeriesBase)d).OnBindingPathChanged(e)));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(ChartSeriesBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSeriesVisibleProperty =
            DependencyProperty.Register(nameof(IsSeriesVisible), typeof(bool), typeof(ChartSeriesBase), new PropertyMetadata(true));

        public static readonly DependencyProperty InteriorProperty =
            DependencyProperty.Register(nameof(Interior), typeof(Brush), typeof(ChartSeriesBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowEmptyPointsProperty =
            DependencyProperty.Register(nameof(ShowEmptyPoints), typeof(bool), typeof(ChartSeriesBase), new PropertyMetadata(false));

        private readonly List<double> _xValues = new List<double>();

        /// <summary>
        /// Set while the points are known to match the source; cleared when the source changes.
        /// </summary>
        protected internal bool isPointValidated;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public bool IsSeriesVisible
        {
            get => (bool)GetValue(IsSeriesVisibleProperty);
            set => SetValue(IsSeriesVisibleProperty, value);
        }

        public Brush Interior
        {
            get => (Brush)GetValue(InteriorProperty);
            set => SetValue(InteriorProperty, value);
        }

        public bool ShowEmptyPoints
        {
            get => (bool)GetValue(ShowEmptyPointsProperty);
            set => SetValue(ShowEmptyPointsProperty, value);
        }

        public ObservableCollection<ChartSegment> Segments { get; } = new ObservableCollection<ChartSegment>();

        /// <summary>
        /// The single segment of a series drawn as one shape; null when the points have their own.
        /// </summary>
        protected internal ChartSegment Segment { get; set; }

        /// <summary>
        /// The source items, one per point, in point order.
        /// </summary>
        protected internal List<object> ActualData { get; } = new List<object>();

        public int DataCount => ActualData.Count;

        public List<double> GetXValues() => _xValues;

        /// <summary>
        /// Builds the segments from the points; the base has none.
        /// </summary>
        public virtual void CreateSegments()
        {
        }

        protected virtual void OnDataSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            ClearValues();
            GeneratePoints();
            isPointValidated = false;
            UpdateArea();
        }

        protected virtual void OnBindingPathChanged(DependencyPropertyChangedEventArgs args)
        {
            ClearValues();
            GeneratePoints();
            UpdateArea();
        }

        /// <summary>
        /// Reads the points from the source through the series' own paths.
        /// </summary>
        protected virtual void GeneratePoints()
        {
        }

        /// <summary>
        /// Reads one point per source item: the x value from XBindingPath (the item's position when
        /// there is none or it isn't a number) and, for each path, a y value into the list at the
        /// same position. A missing or non-numeric value is NaN.
        /// </summary>
        protected void GeneratePoints(string[] yPaths, params IList<double>[] yLists)
        {
            ActualData.Clear();
            _xValues.Clear();
            foreach (var list in yLists)
                list.Clear();
            if (ItemsSource == null)
                return;
            var index = 0;
            foreach (var item in ItemsSource)
            {
                ActualData.Add(item);
                var x = ReadValue(item, XBindingPath);
                _xValues.Add(double.IsNaN(x) ? index : x);
                for (var i = 0; i < yPaths.Length && i < yLists.Length; i++)
                    yLists[i].Add(ReadValue(item, yPaths[i]));
                index++;
            }
        }

        /// <summary>
        /// Rebuilds the segments from the current points.
        /// </summary>
        protected internal void UpdateArea()
        {
            CreateSegments();
            InvalidateVisual();
        }

        protected void ClearUnUsedSegments(int startIndex)
        {
            while (Segments.Count > Math.Max(0, startIndex))
                Segments.RemoveAt(Segments.Count - 1);
        }

        /// <summary>
        /// The slot of a point in side-by-side series: a series alone takes 0.8 of a unit around
        /// its x value.
        /// </summary>
        protected DoubleRange GetSideBySideInfo(ChartSeriesBase currentSeries) => new DoubleRange(-0.4, 0.4);

        /// <summary>
        /// Marks the segments of points whose values are missing as empty.
        /// </summary>
        internal void UpdateEmptyPointSegments(List<double> xValues, bool isSidebySideSeries)
        {
            for (var i = 0; i < Segments.Count && i < xValues.Count; i++)
                Segments[i].IsEmptySegmentInterior = double.IsNaN(xValues[i]);
        }

        internal virtual void ClearValues()
        {
            ActualData.Clear();
            _xValues.Clear();
        }

        private static double ReadValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return double.NaN;
            object value = item;
            foreach (var name in path.Split('.'))
            {
                var property = value?.GetType().GetProperty(name);
                if (property == null)
                    return double.NaN;
                value = property.GetValue(value);
            }
            try
            {
                return value == null ? double.NaN : Convert.ToDouble(value);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException)
            {
                return double.NaN;
            }
        }
    }

    public abstract class ChartSeries : ChartSeriesBase
    {
    }

    /// <summary>
    /// A series with labels or markers at its points.
    /// </summary>
    public abstract class AdornmentSeries : ChartSeries
    {
        public static readonly DependencyProperty AdornmentsInfoProperty =
            DependencyProperty.Register(nameof(AdornmentsInfo), typeof(ChartAdornmentInfo), typeof(AdornmentSeries), new PropertyMetadata(null));

        public ChartAdornmentInfo AdornmentsInfo
        {
            get => (ChartAdornmentInfo)GetValue(AdornmentsInfoProperty);
            set => SetValue(AdornmentsInfoProperty, value);
        }

        public ObservableCollection<ChartAdornment> Adornments { get; } = new ObservableCollection<ChartAdornment>();

        protected void ClearUnUsedAdornments(int startIndex)
        {
            while (Adornments.Count > Math.Max(0, startIndex))
                Adornments.RemoveAt(Adornments.Count - 1);
        }

        protected virtual ChartAdornment CreateAdornment(AdornmentSeries series, double xVal, double yVal, double xPos, double yPos)
        {
            var adornment = new ChartAdornment(series);
            adornment.SetData(xVal, yVal, xPos, yPos);
            return adornment;
        }
    }

    /// <summary>
    /// A series with one y value per point, read through YBindingPath.
    /// </summary>
    public abstract class XyDataSeries : AdornmentSeries
    {
        public static readonly DependencyProperty YBindingPathProperty =
            DependencyProperty.Register(nameof(YBindingPath), typeof(string), typeof(XyDataSeries),
                new PropertyMetadata(null, (d, e) => ((XyDataSeries)d).OnBindingPathChanged(e)));

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public IList<double> YValues { get; } = new List<double>();

        protected override void GeneratePoints()
        {
            GeneratePoints(new[] { YBindingPath }, YValues);
        }

        internal override void ClearValues()
        {
            base.ClearValues();
            YValues.Clear();
        }
    }

    /// <summary>
    /// The arguments of the end of a drag: the value the point had and the value it was dragged to.
    /// </summary>
    public class ChartDragEndEventArgs : EventArgs
    {
        public double BaseYValue { get; set; }

        public double NewYValue { get; set; }
    }

    /// <summary>
    /// A line through the points: one segment between each two neighbours.
    /// </summary>
    public class LineSeries : XyDataSeries
    {
        public static readonly DependencyProperty EnableSeriesDraggingProperty =
            DependencyProperty.Register(nameof(EnableSeriesDragging), typeof(bool), typeof(LineSeries), new PropertyMetadata(false));

        public bool EnableSeriesDragging
        {
            get => (bool)GetValue(EnableSeriesDraggingProperty);
            set => SetValue(EnableSeriesDraggingProperty, value);
        }

        /// <summary>
        /// Raised when a dragged point is let go.
        /// </summary>
        public event EventHandler<ChartDragEndEventArgs> DragEnd;

        public override void CreateSegments()
        {
            Segments.Clear();
            var xValues = GetXValues();
            for (var i = 0; i + 1 < DataCount; i++)
                Segments.Add(new LineSegment(xValues[i], YValues[i], xValues[i + 1], YValues[i + 1], this, ActualData[i]));
        }
    }

    public class FastLineSeries : XyDataSeries
    {
    }

    public class ColumnSeries : XyDataSeries
    {
    }

    public class FastColumnBitmapSeries : XyDataSeries
    {
    }

    public class StackingColumnSeries : XyDataSeries
    {
    }

    public class ScatterSeries : XyDataSeries
    {
    }

    /// <summary>
    /// A series with high, low, open and close values per point, each read through its own path.
    /// </summary>
    public abstract class FinancialSeriesBase : AdornmentSeries
    {
        public static readonly DependencyProperty HighProperty = RegisterPath(nameof(High));
        public static readonly DependencyProperty LowProperty = RegisterPath(nameof(Low));
        public static readonly DependencyProperty OpenProperty = RegisterPath(nameof(Open));
        public static readonly DependencyProperty CloseProperty = RegisterPath(nameof(Close));

        public string High
        {
            get => (string)GetValue(HighProperty);
            set => SetValue(HighProperty, value);
        }

        public string Low
        {
            get => (string)GetValue(LowProperty);
            set => SetValue(LowProperty, value);
        }

        public string Open
        {
            get => (string)GetValue(OpenProperty);
            set => SetValue(OpenProperty, value);
        }

        public string Close
        {
            get => (string)GetValue(CloseProperty);
            set => SetValue(CloseProperty, value);
        }

        protected internal IList<double> HighValues { get; set; } = new List<double>();
        protected internal IList<double> LowValues { get; set; } = new List<double>();
        protected internal IList<double> OpenValues { get; set; } = new List<double>();
        protected internal IList<double> CloseValues { get; set; } = new List<double>();

        protected override void GeneratePoints()
        {
            GeneratePoints(new[] { High, Low, Open, Close }, HighValues, LowValues, OpenValues, CloseValues);
        }

        internal override void ClearValues()
        {
            base.ClearValues();
            HighValues.Clear();
            LowValues.Clear();
            OpenValues.Clear();
            CloseValues.Clear();
        }

        private static DependencyProperty RegisterPath(string name) =>
            DependencyProperty.Register(name, typeof(string), typeof(FinancialSeriesBase),
                new PropertyMetadata(null, (d, e) => ((FinancialSeriesBase)d).OnBindingPathChanged(e)));
    }

    /// <summary>
    /// Candles: one box per point from open to close with a wick from low to high.
    /// </summary>
    public class CandleSeries : FinancialSeriesBase
    {
    }

    /// <summary>
    /// One drawn piece of a series, tied to the source item it shows.
    /// </summary>
    public abstract class ChartSegment : DependencyObject
    {
        public object Item { get; set; }

        public ChartSeriesBase Series { get; protected set; }

        public bool IsEmptySegmentInterior { get; internal set; }
    }

    public class LineSegment : ChartSegment
    {
        public LineSegment(double x1, double y1, double x2, double y2, ChartSeriesBase series, object item)
        {
            X1Value = x1;
            Y1Value = y1;
            X2Value = x2;
            Y2Value = y2;
            Series = series;
            Item = item;
        }

        public double X1Value { get; set; }
        public double Y1Value { get; set; }
        public double X2Value { get; set; }
        public double Y2Value { get; set; }
    }

    /// <summary>
    /// A label or marker at one point: its data values and its place.
    /// </summary>
    public class ChartAdornment : DependencyObject
    {
        public ChartAdornment(AdornmentSeries series)
        {
            Series = series;
        }

        public AdornmentSeries Series { get; }

        public object Item { get; set; }

        public double XData { get; private set; }
        public double YData { get; private set; }
        public double XPos { get; private set; }
        public double YPos { get; private set; }

        public void SetData(double xVal, double yVal, double xPos, double yPos)
        {
            XData = xVal;
            YData = yVal;
            XPos = xPos;
            YPos = yPos;
        }
    }

    /// <summary>
    /// How a series shows its adornments.
    /// </summary>
    public class ChartAdornmentInfo : DependencyObject
    {
        public static readonly DependencyProperty ShowMarkerProperty =
            DependencyProperty.Register(nameof(ShowMarker), typeof(bool), typeof(ChartAdornmentInfo), new PropertyMetadata(false));

        public static readonly DependencyProperty UseSeriesPaletteProperty =
            DependencyProperty.Register(nameof(UseSeriesPalette), typeof(bool), typeof(ChartAdornmentInfo), new PropertyMetadata(false));

        public static readonly DependencyProperty SymbolTemplateProperty =
            DependencyProperty.Register(nameof(SymbolTemplate), typeof(DataTemplate), typeof(ChartAdornmentInfo), new PropertyMetadata(null));

        public static readonly DependencyProperty AdornmentsPositionProperty =
            DependencyProperty.Register(nameof(AdornmentsPosition), typeof(AdornmentsPosition), typeof(ChartAdornmentInfo), new PropertyMetadata(AdornmentsPosition.Top));

        public bool ShowMarker
        {
            get => (bool)GetValue(ShowMarkerProperty);
            set => SetValue(ShowMarkerProperty, value);
        }

        public bool UseSeriesPalette
        {
            get => (bool)GetValue(UseSeriesPaletteProperty);
            set => SetValue(UseSeriesPaletteProperty, value);
        }

        public DataTemplate SymbolTemplate
        {
            get => (DataTemplate)GetValue(SymbolTemplateProperty);
            set => SetValue(SymbolTemplateProperty, value);
        }

        public AdornmentsPosition AdornmentsPosition
        {
            get => (AdornmentsPosition)GetValue(AdornmentsPositionProperty);
            set => SetValue(AdornmentsPositionProperty, value);
        }
    }
}
