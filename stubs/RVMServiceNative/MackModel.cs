// Stand-in for the RVM engine's Mack chain-ladder fit, residual graphs and period labels (MackFit,
// calcBaseGraph, setDates of the compiled MATLAB component RVMServiceNative, which can't be had),
// computed from the input by the textbook formulas of Mack's distribution-free chain ladder.
// - MackFit: the paid cumulative triangle (rows = exposure periods, columns = development periods,
//   NaN = unknown), divided per row by the earned exposures (Analysis 1) or premiums (Analysis 2).
//   A2A: volume-weighted age-to-age factors over the latest ChainLatestN diagonals (0 = all);
//   LinkRatios: the individual ratios; StDevA2ADataO: Mack's sigma per factor (the last one by
//   Mack's extrapolation); Residuals: (ratio - factor) * sqrt(C) / sigma, placed at the cell the
//   ratio leads to; PredIncTri: fitted incrementals on known cells, chain-ladder projections on
//   future ones; N, DoF, Mu and Sigma from those residuals. The information criteria and the scale
//   parameter are the engine's (NaN here); tail extrapolation, outlier exclusion and other
//   analysis types need the engine and fail with a clear error.
// - setDates: spreadsheet serial dates (month ends) of the exposure, calendar and future calendar
//   periods and of every cell; development ages in months. LenLastCalPeriod is not applied.
// - calcBaseGraph: the residual points and their mean per development, exposure and calendar
//   period; a normal probability plot (the p-value of a normality test is the engine's: NaN);
//   box-plot quartiles and whiskers (1.5 x IQR) with the residuals beyond them.
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Distributions;
using RVMService;

namespace RVMServiceNative
{
    internal static class MackModel
    {
        public static ParameterResults Fit(SegmentData si, Parameterization di)
        {
            var tri = si.Paid_CumTri ?? throw new ArgumentException("MackFit: the segment has no paid triangle (Paid_CumTri).");
            if (di.Analysis < 0 || di.Analysis > 2)
                throw new NotSupportedException("MackFit: analysis type " + di.Analysis + " needs the MATLAB engine, which this stand-in does not have.");
            if (string.Equals(di.EnableExtrapTail, "Yes", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("MackFit: tail extrapolation needs the MATLAB engine, which this stand-in does not have.");
            if (di.Outliers != null && di.Outliers.Any(r => r != null && r.Any(f => f != 0)))
                throw new NotSupportedException("MackFit: outlier exclusion needs the MATLAB engine, which this stand-in does not have.");

            var divisor = di.Analysis == 1 ? si.EarnedExposures : di.Analysis == 2 ? si.EarnedPremiums : null;
            int n = tri.Length, m = tri.Max(r => r.Length);
            var c = Grid(n, m, (i, j) => j < tri[i].Length ? tri[i][j] / (divisor == null ? 1.0 : divisor[i][0]) : double.NaN);
            int lastDiag = Cells(n, m).Where(p => Known(c[p.i][p.j])).Select(p => p.i + p.j).DefaultIfEmpty(0).Max();
            int latestN = di.ChainLatestN > 0 ? di.ChainLatestN : int.MaxValue;

            var ratios = Grid(n, m - 1, (i, j) => Known(c[i][j]) && Known(c[i][j + 1]) && c[i][j] != 0 ? c[i][j + 1] / c[i][j] : double.NaN);
            Func<int, int, bool> used = (i, j) => Known(ratios[i][j]) && i + j + 1 > lastDiag - (long)latestN;
            var a2a = new double[m - 1];
            var sigma2 = new double[m - 1];
            for (int j = 0; j < m - 1; j++)
            {
                var rows = Enumerable.Range(0, n).Where(i => used(i, j)).ToArray();
                a2a[j] = rows.Length > 0 ? rows.Sum(i => c[i][j + 1]) / rows.Sum(i => c[i][j]) : double.NaN;
                sigma2[j] = rows.Length > 1 ? rows.Sum(i => c[i][j] * Math.Pow(ratios[i][j] - a2a[j], 2)) / (rows.Length - 1) : double.NaN;
                if (rows.Length == 1 && j >= 2 && sigma2[j - 2] > 0 && Known(sigma2[j - 1]))
                    sigma2[j] = Math.Min(sigma2[j - 1] * sigma2[j - 1] / sigma2[j - 2], Math.Min(sigma2[j - 2], sigma2[j - 1]));
            }

            var residuals = Grid(n, m, (i, j) => j > 0 && used(i, j - 1) && sigma2[j - 1] > 0
                ? (ratios[i][j - 1] - a2a[j - 1]) * Math.Sqrt(c[i][j - 1]) / Math.Sqrt(sigma2[j - 1]) : double.NaN);
            var projected = Grid(n, m, (i, j) => c[i][j]);
            for (int i = 0; i < n; i++)
                for (int j = 1; j < m; j++)
                    if (!Known(projected[i][j]))
                        projected[i][j] = projected[i][j - 1] * a2a[j - 1];
            var predInc = Grid(n, m, (i, j) => j == 0 ? c[i][0]
                : Known(c[i][j]) ? (a2a[j - 1] - 1) * c[i][j - 1] : projected[i][j] - projected[i][j - 1]);

            var r = residuals.SelectMany(x => x).Where(Known).ToArray();
            double mu = r.Length > 0 ? r.Average() : double.NaN;
            return new ParameterResults
            {
                CumTriAdj = c,
                IncTriAdj = Grid(n, m, (i, j) => j == 0 ? c[i][0] : c[i][j] - c[i][j - 1]),
                A2A = a2a,
                LinkRatios = ratios,
                StDevA2ADataO = sigma2.Select(Math.Sqrt).ToArray(),
                Residuals = residuals,
                PredIncTri = predInc,
                N = r.Length,
                DoF = r.Length - a2a.Count(Known),
                Mu = mu,
                Sigma = r.Length > 1 ? Math.Sqrt(r.Sum(x => (x - mu) * (x - mu)) / (r.Length - 1)) : double.NaN,
                Aic = double.NaN, Bic = double.NaN, ModelAic = double.NaN, ModelBic = double.NaN, ScaleParameter = double.NaN,
            };
        }

        public static HeaderDates Dates(SegmentData sd)
        {
            int lenExpo = (int)sd.LenExpoPeriods, lenDevl = (int)sd.LenDevlPeriods, lenInit = (int)sd.LenInitDevlPeriod;
            if (lenDevl <= 0 || lenExpo <= 0 || lenExpo % lenDevl != 0)
                throw new NotSupportedException("setDates: exposure periods of " + lenExpo + " months over development periods of " + lenDevl + " months need the MATLAB engine, which this stand-in does not have.");
            var tri = sd.Paid_CumTri;
            int n = tri.Length, m = tri.Max(r => r.Length);
            var firstEnd = new DateTime((int)sd.FirstExposurePeriodYear, (int)sd.FirstExposurePeriodEndMonth, 1);
            Func<int, double> monthEnd = months =>
            {
                var d = firstEnd.AddMonths(months);
                return new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month)).ToOADate();
            };
            Func<int, int, int> calendar = (i, j) => i * lenExpo / lenDevl + j;
            int calCount = 1 + Cells(n, m).Where(p => p.j < tri[p.i].Length && Known(tri[p.i][p.j]))
                .Select(p => calendar(p.i, p.j)).DefaultIfEmpty(calendar(n - 1, 0)).Max();
            Func<int, double> calDate = k => monthEnd(lenInit - lenExpo + k * lenDevl);
            return new HeaderDates
            {
                AccDate = Enumerable.Range(0, n).Select(i => monthEnd(i * lenExpo)).ToArray(),
                DevDate = Enumerable.Range(0, m).Select(j => (double)(lenInit + j * lenDevl)).ToArray(),
                CalDate = Enumerable.Range(0, calCount).Select(calDate).ToArray(),
                CshDate = Enumerable.Range(calCount, m - 1).Select(calDate).ToArray(),
                RunDate = new double[0],
                AccCal = Grid(n, m, (i, j) => calDate(calendar(i, j))),
                DateTimeFormat = lenExpo % 12 == 0 ? "yyyy" : "MM-yyyy",
                AsOfDate = sd.AsOfDate,
            };
        }

        public static void Graphs(ParameterResults dr, SegmentData db, out BasePlotData basePlot, out NormPlotData normPlot, out BoxPlotData boxPlot)
        {
            var dates = Dates(db);
            var res = dr.Residuals;
            var points = Cells(res.Length, res.Length == 0 ? 0 : res[0].Length).Where(p => Known(res[p.i][p.j])).ToArray();
            int calCount = dates.CalDate.Length;
            Func<int, int, int> calendar = (i, j) => Array.IndexOf(dates.CalDate, dates.AccCal[i][j]);
            basePlot = new BasePlotData
            {
                ExpoPer = points.Select(p => dates.AccDate[p.i]).ToArray(),
                DevlPer = points.Select(p => dates.DevDate[p.j]).ToArray(),
                CalrPer = points.Select(p => dates.AccCal[p.i][p.j]).ToArray(),
                Residuals = points.Select(p => res[p.i][p.j]).ToArray(),
                PredIncTri = points.Select(p => dr.PredIncTri[p.i][p.j]).ToArray(),
                MeanResidExpo = Enumerable.Range(0, dates.AccDate.Length).Select(i => Mean(points.Where(p => p.i == i), res)).ToArray(),
                MeanResidDevl = Enumerable.Range(0, dates.DevDate.Length).Select(j => Mean(points.Where(p => p.j == j), res)).ToArray(),
                MeanResidCalr = Enumerable.Range(0, calCount).Select(k => Mean(points.Where(p => calendar(p.i, p.j) == k), res)).ToArray(),
            };

            var y = basePlot.Residuals.OrderBy(v => v).ToArray();
            int count = y.Length;
            var x = Enumerable.Range(0, count).Select(k => Normal.InvCDF(0, 1, (k + 0.5) / count)).ToArray();
            double mx = count > 0 ? x.Average() : double.NaN, my = count > 0 ? y.Average() : double.NaN;
            double sxy = x.Zip(y, (a, b) => (a - mx) * (b - my)).Sum(), sxx = x.Sum(a => (a - mx) * (a - mx)), syy = y.Sum(b => (b - my) * (b - my));
            double slope = sxy / sxx, intercept = my - slope * mx;
            normPlot = new NormPlotData
            {
                LineX = x,
                LineY = y,
                Line1 = count > 1 ? new[] { x[0], intercept + slope * x[0] } : new double[0],
                Line2 = count > 1 ? new[] { x[count - 1], intercept + slope * x[count - 1] } : new double[0],
                N = count,
                PValue = double.NaN,
                RSqr = sxy * sxy / (sxx * syy),
            };

            double q1 = Quantile(y, 0.25), q3 = Quantile(y, 0.75), fence = 1.5 * (q3 - q1);
            var inside = y.Where(v => v >= q1 - fence && v <= q3 + fence).ToArray();
            boxPlot = new BoxPlotData
            {
                PlotInfo = count == 0 ? new double[0][] : new[] { new[] { inside.Min(), q1, Quantile(y, 0.5), q3, inside.Max() } },
                OutlierList = y.Where(v => v < q1 - fence || v > q3 + fence).Select(v => new[] { v }).ToArray(),
            };
        }

        private static double Quantile(double[] sorted, double p)
        {
            if (sorted.Length == 0) return double.NaN;
            double pos = p * (sorted.Length - 1);
            int lo = (int)Math.Floor(pos), hi = Math.Min(lo + 1, sorted.Length - 1);
            return sorted[lo] + (pos - lo) * (sorted[hi] - sorted[lo]);
        }

        private static double Mean(IEnumerable<(int i, int j)> points, double[][] values)
        {
            var v = points.Select(p => values[p.i][p.j]).ToArray();
            return v.Length > 0 ? v.Average() : double.NaN;
        }

        private static bool Known(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        private static IEnumerable<(int i, int j)> Cells(int n, int m)
        {
            for (int i = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                    yield return (i, j);
        }

        private static double[][] Grid(int n, int m, Func<int, int, double> value)
        {
            return Enumerable.Range(0, n).Select(i => Enumerable.Range(0, m).Select(j => value(i, j)).ToArray()).ToArray();
        }
    }
}
