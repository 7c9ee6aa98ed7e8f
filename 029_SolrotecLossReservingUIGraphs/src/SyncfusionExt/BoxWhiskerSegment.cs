using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    /// <summary>
    /// One box of an AriusBoxWhiskerSeries: the box from open to close, the whiskers from low to
    /// high and the median mark, as chart points, with the values they stand for. Bull means
    /// close above open.
    /// </summary>
    public class BoxWhiskerSegment : ChartSegment
    {
        public BoxWhiskerSegment(Point open, Point close, Point high, Point low, Point median, bool isBull, ChartSeriesBase series, object item)
        {
            Series = series;
            Item = item;
            SetData(open, close, high, low, median, isBull);
        }

        public Point OpenPoint { get; private set; }
        public Point ClosePoint { get; private set; }
        public Point HighPoint { get; private set; }
        public Point LowPoint { get; private set; }
        public Point MedianPoint { get; private set; }
        public bool IsBull { get; private set; }

        public double High { get; set; }
        public double Low { get; set; }
        public double Open { get; set; }
        public double Close { get; set; }
        public double Median { get; set; }

        public void SetData(Point open, Point close, Point high, Point low, Point median, bool isBull)
        {
            OpenPoint = open;
            ClosePoint = close;
            HighPoint = high;
            LowPoint = low;
            MedianPoint = median;
            IsBull = isBull;
        }
    }
}
