// Stand-in for the compiled M-functions of 011's Compilation.ctf (mergingpredictions.m), which the
// MATLAB runtime would load from that archive: an engine that can't be had. Only Aggregation, the
// one function the project calls (012 CompilationAggregator), and only what follows plainly from
// its input: the per-iteration compilation of the simulation CSVs and the statistics of the result.
// Anything else fails with a clear error.
//
// Input: the flat compilation XML of 031 CompilationModel.SetElements. Each Input{i}_File is a
// CSV with one row per simulation iteration and one column per exposure period (an optional header
// row is skipped). CompilationType "Sum" adds the inputs iteration by iteration (independent
// inputs: a CorrCoefMatrix other than the identity needs the engine's copula); "WeightedAverage"
// weighs them per exposure period with Input{i}_Weights. OutputIterations caps the iterations used.
// Output: flat XML with StatusFlag 1 and, under the keys 031's compilation tables read
// ("AGG0001_" + name), ReservesStats (a row per exposure period) and ReservesStatsTotal, each with
// the columns Mean, Standard Error, Coefficient of Variation, Minimum, Maximum, then one per
// Percentiles entry (linear interpolation between the sorted iterations).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    internal static class CompilationArchive
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static MWArray[] Evaluate(string functionName, int numArgsOut, MWArray[] argsIn)
        {
            if (functionName != "Aggregation")
                throw new NotSupportedException("MATLAB function '" + functionName + "' needs the MATLAB engine, which this stand-in does not have.");
            if (numArgsOut != 1 || argsIn.Length != 1)
                throw new ArgumentException("Aggregation takes one input (xmlIn) and gives one output.");
            return new MWArray[] { Aggregation(argsIn[0].ToString()) };
        }

        private static string Aggregation(string xmlIn)
        {
            var input = XDocument.Parse(xmlIn).Root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value.Trim());
            string Get(string key) => input.TryGetValue(key, out var v) ? v : null;

            int numModels = Get("NumModels") != null ? int.Parse(Get("NumModels"), Inv)
                : input.Keys.Count(k => k.StartsWith("Input") && k.EndsWith("_File"));
            if (numModels < 1)
                throw new ArgumentException("Aggregation: the input names no simulation file (Input1_File).");
            var sims = new List<double[][]>();
            for (int i = 1; i <= numModels; i++)
                sims.Add(ReadCsv(Get("Input" + i + "_File") ?? throw new ArgumentException("Aggregation: Input" + i + "_File is missing.")));

            int periods = sims[0][0].Length;
            if (sims.Any(s => s[0].Length != periods))
                throw new InvalidDataException("Aggregation: the simulation files differ in their number of exposure periods.");
            int iterations = sims.Min(s => s.Length);
            if (int.TryParse(Get("OutputIterations"), NumberStyles.Integer, Inv, out int cap) && cap > 0)
                iterations = Math.Min(iterations, cap);

            var type = Get("CompilationType");
            var weights = new double[numModels][];
            if (string.Equals(type, "Sum", StringComparison.OrdinalIgnoreCase))
            {
                var corr = Matrix(Get("CorrCoefMatrix"));
                for (int r = 0; r < corr.Length; r++)
                    for (int c = 0; c < corr[r].Length; c++)
                        if (corr[r][c] != (r == c ? 1.0 : 0.0))
                            throw new NotSupportedException("Aggregation: a correlated Sum (copula on CorrCoefMatrix) needs the MATLAB engine, which this stand-in does not have.");
                for (int i = 0; i < numModels; i++)
                    weights[i] = Enumerable.Repeat(1.0, periods).ToArray();
            }
            else if (string.Equals(type, "WeightedAverage", StringComparison.OrdinalIgnoreCase))
            {
                for (int i = 0; i < numModels; i++)
                {
                    weights[i] = Row(Get("Input" + (i + 1) + "_Weights"));
                    if (weights[i].Length != periods)
                        throw new ArgumentException("Aggregation: Input" + (i + 1) + "_Weights needs one weight per exposure period (" + periods + ").");
                }
                var totals = Enumerable.Range(0, periods).Select(j => weights.Sum(w => w[j])).ToArray();
                foreach (var w in weights)
                    for (int j = 0; j < periods; j++)
                        w[j] /= totals[j];
            }
            else
                throw new NotSupportedException("Aggregation: compilation type '" + type + "' needs the MATLAB engine, which this stand-in does not have.");

            var compiled = new double[iterations][];
            for (int k = 0; k < iterations; k++)
            {
                compiled[k] = new double[periods];
                for (int j = 0; j < periods; j++)
                    for (int i = 0; i < numModels; i++)
                        compiled[k][j] += weights[i][j] * sims[i][k][j];
            }

            var percentiles = Row(Get("Percentiles"));
            var byPeriod = Enumerable.Range(0, periods).Select(j => Stats(compiled.Select(r => r[j]), percentiles));
            var total = Stats(compiled.Select(r => r.Sum()), percentiles);

            var xml = new XElement("xml",
                new XElement("StatusFlag", "1"),
                new XElement("StatusMessage", ""),
                new XElement("AGG0001_ReservesStats", string.Join(";", byPeriod.Select(Join))),
                new XElement("AGG0001_ReservesStatsTotal", Join(total)));
            return xml.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Mean, standard error, coefficient of variation, minimum, maximum, percentiles.</summary>
        private static double[] Stats(IEnumerable<double> values, double[] percentiles)
        {
            var v = values.OrderBy(x => x).ToArray();
            double mean = v.Average();
            double sd = v.Length > 1 ? Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / (v.Length - 1)) : double.NaN;
            var stats = new List<double> { mean, sd, sd / mean, v[0], v[v.Length - 1] };
            foreach (var p in percentiles)
            {
                double pos = p * (v.Length - 1);
                int lo = (int)Math.Floor(pos);
                int hi = Math.Min(lo + 1, v.Length - 1);
                stats.Add(v[lo] + (pos - lo) * (v[hi] - v[lo]));
            }
            return stats.ToArray();
        }

        private static double[][] ReadCsv(string path)
        {
            var rows = new List<double[]>();
            foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
            {
                var cells = line.Split(',');
                if (rows.Count == 0 && !double.TryParse(cells[0], NumberStyles.Float, Inv, out _))
                    continue; // header row
                rows.Add(cells.Select(c => double.Parse(c, NumberStyles.Float, Inv)).ToArray());
            }
            if (rows.Count == 0)
                throw new InvalidDataException("Aggregation: the simulation file '" + path + "' holds no iterations.");
            return rows.ToArray();
        }

        private static double[] Row(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? new double[0]
                : text.Split(',').Select(s => double.Parse(s, NumberStyles.Float, Inv)).ToArray();
        }

        private static double[][] Matrix(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? new double[0][] : text.Split(';').Select(Row).ToArray();
        }

        private static string Join(double[] values)
        {
            return string.Join(",", values.Select(x => x.ToString("R", Inv)));
        }
    }
}
