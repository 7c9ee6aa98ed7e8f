// Stand-in for Syncfusion's classic WPF chart (Syncfusion.Windows.Chart in Syncfusion.Chart.Wpf,
// not served): the chart area type 026 exempts from disposal and the value range 032's converter
// builds. The area draws nothing.
using System;
using System.Windows.Controls;

namespace Syncfusion.Windows.Chart
{
    /// <summary>
    /// The plotting area of a classic chart; a plain control here, holding nothing to release.
    /// </summary>
    public class ChartArea : Control, IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A closed range of doubles from Start to End.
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

        public override string ToString() => Start + " - " + End;
    }
}
