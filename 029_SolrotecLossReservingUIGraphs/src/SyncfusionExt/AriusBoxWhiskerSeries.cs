/*
 * Turns the candle chart series into a box-and-whisker series by adding a fifth bound value, the
 * median, next to high, low, open and close. When the data source or a binding path changes, the
 * value lists are cleared and refilled through GeneratePoints. In that call the array of paths and
 * the array of lists must stay in the same order. CreateSegments then walks the points, placing
 * each box between the side-by-side start and end offsets and the whiskers and median at the
 * centre offset. It reuses or appends one BoxWhiskerSegment per point and, when adornments are
 * set, two or four labels per point. Non-public members of CandleSeries are reached through
 * reflection by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    /// <summary>
    /// Box plot series: open and close give the box edges, high and low the whisker ends, and the
    /// median a line inside the box.
    /// </summary>
    public class AriusBoxWhiskerSeries : CandleSeries, IHasVM
    {
        #region Public Properties

        public object ViewModel
        {
            get { return GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        #endregion

        #region Protected, Internal Properties

        /// <summary>
        /// Median values read through the Median path, indexed like HighValues; CreateSegments
        /// reads MedianValues[index] for each index below DataCount, so this list has to be filled
        /// together with the other four.
        /// </summary>
        protected internal IList<double> MedianValues { get; set; }
        #endregion
        #region Public Dependency Properties

        /// <summary>
        /// Binding path naming the data-item member that supplies the median; a change goes through
        /// OnYPathChanged, which clears MedianValues.
        /// </summary>
        public string Median
        {
            get { return (string)GetValue(MedianProperty); }
            set { SetValue(MedianProperty, value); }
        }

        #endregion

        #region Private Properties

        #region Internal Properties from syncfusion

        /// <summary>
        /// Reflected handle to the base class's non-public ActualData list, the source items behind
        /// each point; read through the ActualData property below.
        /// </summary>
        private readonly PropertyInfo _actualDataProperty = typeof(CandleSeries).GetProperty("ActualData", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Reflected handle to the base class's non-public isPointValidated field, written through
        /// IsPointValidated.
        /// </summary>
        private readonly FieldInfo _isPointValidatedProperty = typeof (CandleSeries).GetField("isPointValidated", BindingFlags.NonPublic | BindingFlags.Instance);

        #endregion

        #endregion

        public AriusBoxWhiskerSeries()
        {
            MedianValues = new List<double>();
        }

        #region Public Methods

        /// <summary>
        /// Builds or refreshes one segment per data point. With a side-by-side range of start -0.2,
        /// end 0.2 and median 0 and an x value of 2, the box spans 1.8 to 2.2 and the whiskers and
        /// median line sit at 2.0.
        /// </summary>
        public override void CreateSegments()
        {
            DoubleRange sideBySideInfo = GetSideBySideInfo(this);
            double centerOffset = sideBySideInfo.Median;
            List<double> xValues = GetXValues();
            // Without x values there is nothing to lay out, so segments and adornments are left as
            // they are.
            if (xValues == null)
                return;
            ClearUnUsedSegments(DataCount);
            // Top and Bottom positions give two labels per point and TopAndBottom four, matching
            // the counts AddAdornments creates.
            if (AdornmentsInfo != null)
            {
                if (AdornmentsInfo.AdornmentsPosition == AdornmentsPosition.TopAndBottom)
                    ClearUnUsedAdornments(DataCount * 4);
                else ClearUnUsedAdornments(DataCount * 2);
            }
            for (int index = 0; index < DataCount; ++index)
            {
                var x1 = xValues[index] + sideBySideInfo.Start;
                var x2 = xValues[index] + sideBySideInfo.End;
                var open = OpenValues[index];
                var close = CloseValues[index];
                // Open below close marks the point as bullish; the flag is passed to the segment
                // with its geometry.
                var isBull = open < close;
                var openPt = new Point(x1, open);
                var closePt = new Point(x2, close);
                var highPt = new Point(xValues[index] + centerOffset, HighValues[index]);
                var lowPt = new Point(xValues[index] + centerOffset, LowValues[index]);
                var medianPt = new Point(xValues[index] + centerOffset, MedianValues[index]);
                // Segment i belongs to point i: an existing one is updated in place, otherwise a
                // new one is appended at the end.
                if (index < Segments.Count)
                {
                    var segment = Segments[index] as BoxWhiskerSegment;
                    segment.SetData(openPt, closePt, highPt, lowPt, medianPt, isBull);
                    segment.High = HighValues[index];
                    segment.Low = LowValues[index];
                    segment.Open = OpenValues[index];
                    segment.Close = CloseValues[index];
                    segment.Median = MedianValues[index];
                    // Item links the segment back to its source data object.
                    Segments[index].Item = ActualData[index];
                }
                else
                    Segments.Add(new BoxWhiskerSegment(openPt, closePt, highPt, lowPt, medianPt, isBull, this, ActualData[index])
                                     {
                                         High = HighValues[index],
                                         Low = LowValues[index],
                                         Open = OpenValues[index],
                                         Close = CloseValues[index],
                                         Median = MedianValues[index]
                                     });
                if (AdornmentsInfo != null)
                    AddAdornments(xValues[index], highPt, lowPt, openPt, closePt, index);
            }
            // Empty-point handling runs only when ShowEmptyPoints is on; the base's non-public
            // UpdateEmptyPointSegments is invoked by name with the x values and true.
            if (!ShowEmptyPoints)
                return;
            typeof(CandleSeries).GetMethod("UpdateEmptyPointSegments", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { xValues, true });
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Clears the medians before the base reacts to the changed path, so values read under the
        /// old path are not kept.
        /// </summary>
        protected override void OnBindingPathChanged(DependencyPropertyChangedEventArgs args)
        {
            MedianValues.Clear();
            base.OnBindingPathChanged(args);
        }

        /// <summary>
        /// Resets all five value lists and the cached segment, rereads every point from the new
        /// source, marks points as not yet validated and asks the chart area to update.
        /// </summary>
        protected override void OnDataSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            OpenValues.Clear();
            HighValues.Clear();
            LowValues.Clear();
            CloseValues.Clear();
            MedianValues.Clear();
            Segment = null;
            // Each path in the first array fills the list at the same position in the second, so
            // High goes into HighValues and Median into MedianValues.
            GeneratePoints(new[] {High, Low, Open, Close, Median}, 
                new IList<double>[] { HighValues, LowValues, OpenValues, CloseValues, MedianValues });
            IsPointValidated = false; 
            UpdateArea();
        }

        protected override void GeneratePoints()
        {
            GeneratePoints(new[] { High, Low, Open, Close, Median },
                new IList<double>[]
                    {HighValues, LowValues, OpenValues, CloseValues, MedianValues});
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Change callback for the Median path; objects of other types are ignored.
        /// </summary>
        private static void OnYPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AriusBoxWhiskerSeries)?.OnBindingPathChanged(e);
        }

        /// <summary>
        /// Places value labels for point i at the centre x: Top labels high and open, Bottom labels
        /// low and close, and any other position labels all four. When i is below the current pair
        /// or quad count, the labels are updated in place; otherwise new ones are appended. With
        /// Top, i = 3 and six adornments, 6 / 2 = 3 is not above 3, so two labels are added at
        /// indices 6 and 7.
        /// </summary>
        private void AddAdornments(double xVal, Point highpt, Point lowpt, Point Openpt, Point ClosePt, int i)
        {
            double highVal = highpt.Y;
            double lowVal = lowpt.Y;
            if (AdornmentsInfo.AdornmentsPosition == AdornmentsPosition.Top)
            {
                var xPos = highpt.X;
                var yVal2 = Openpt.Y;
                if (i < this.Adornments.Count / 2)
                {
                    int index = 2 * i;
                    this.Adornments[index].SetData(xVal, highVal, xPos, highVal);
                    this.Adornments[index + 1].SetData(xVal, yVal2, xPos, yVal2);
                }
                else
                {
                    this.Adornments.Add(this.CreateAdornment(this, xVal, highVal, xPos, highVal));
                    this.Adornments.Add(this.CreateAdornment(this, xVal, yVal2, xPos, yVal2));
                }
                int firstIndex = 2 * i;
                this.Adornments[firstIndex].Item = this.ActualData[i];
                this.Adornments[firstIndex + 1].Item = this.ActualData[i];
            }
            else if (AdornmentsInfo.AdornmentsPosition == AdornmentsPosition.Bottom)
            {
                var xPos = lowpt.X;
                var yVal2 = ClosePt.Y;
                if (i < this.Adornments.Count / 2)
                {
                    int index = 2 * i;
                    this.Adornments[index].SetData(xVal, lowVal, xPos, lowVal);
                    this.Adornments[index + 1].SetData(xVal, yVal2, xPos, yVal2);
                }
                else
                {
                    this.Adornments.Add(this.CreateAdornment(this, xVal, lowVal, xPos, lowVal));
                    this.Adornments.Add(this.CreateAdornment(this, xVal, yVal2, xPos, yVal2));
                }
                int firstIndex = 2 * i;
                this.Adornments[firstIndex].Item = this.ActualData[i];
                this.Adornments[firstIndex + 1].Item = this.ActualData[i];
            }
            else
            {
                var xPos = highpt.X;
                var yVal2 = Openpt.Y;
                var yVal3 = ClosePt.Y;
                if (i < this.Adornments.Count / 4)
                {
                    int index = 4 * i;
                    this.Adornments[index].SetData(xVal, highVal, xPos, highVal);
                    this.Adornments[index + 1].SetData(xVal, yVal2, xPos, yVal2);
                    this.Adornments[index + 2].SetData(xVal, lowVal, xPos, lowVal);
                    this.Adornments[index + 3].SetData(xVal, yVal3, xPos, yVal3);
                }
                else
                {
                    this.Adornments.Add(this.CreateAdornment(this, xVal, highVal, xPos, highVal));
                    this.Adornments.Add(this.CreateAdornment(this, xVal, yVal2, xPos, yVal2));
                    this.Adornments.Add(this.CreateAdornment(this, xVal, lowVal, xPos, lowVal));
                    this.Adornments.Add(this.CreateAdornment(this, xVal, yVal3, xPos, yVal3));
                }
                int firstIndex = 4 * i;
                this.Adornments[firstIndex].Item = ActualData[i];
                this.Adornments[firstIndex + 1].Item = ActualData[i];
                this.Adornments[firstIndex + 2].Item = ActualData[i];
                this.Adornments[firstIndex + 3].Item = ActualData[i];
            }
        }
        #endregion
        #region Public Dependency Properties

        /// <summary>
        /// Registers Median with a null default and OnYPathChanged as its change callback.
        /// </summary>
        public static readonly DependencyProperty MedianProperty =
            DependencyProperty.Register("Median", typeof(string), typeof(AriusBoxWhiskerSeries),
                                        new PropertyMetadata(null, OnYPathChanged));

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(AriusBoxWhiskerSeries),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Cast to List&lt;object&gt; from the reflected base property; indexed per point in
        /// CreateSegments and AddAdornments.
        /// </summary>
        public List<object> ActualData
        {
            get { return (List<object>)_actualDataProperty.GetValue(this); }
        }

        /// <summary>
        /// Reads and writes the base's non-public field through reflection; the getter casts the
        /// value to bool.
        /// </summary>
        public bool IsPointValidated
        {
            get { return (bool)_isPointValidatedProperty.GetValue(this); }
            set { _isPointValidatedProperty.SetValue(this, value); }
        }
        #endregion
    }
}
