/*
 * Builds lookup tables once from the configuration entries passed to the constructor, then answers
 * read-only queries from them. Column chart defaults map each table id, reduced modulo 1000000000,
 * to a series list. Comparison defaults map a base id to the ids it is compared with. Both
 * dictionaries match keys through ReserverProIdComparer.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.ReservePro.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI
{
    internal class SystemChartDefaultOptionsProvider : IChartDefaultOptionsProvider
    {
        public SystemChartDefaultOptionsProvider(
            IEnumerable<SystemChartOptionsEntry> columnCharts,
            IEnumerable<ChartComparisonEntry> comparisons)
        {
            if (columnCharts != null)
            {
                foreach (var chart in columnCharts)
                {
                    foreach (var table in chart.tables)
                    {
                        // A table listed under several entries keeps the series of the last one.
                        // For example, table 1500000007 is stored under 500000007.
                        colChartDefaults[table % 1000000000] = chart.options.SelectedSeries;
                    }
                }
            }
            if (comparisons != null)
            {
                foreach (var comparison in comparisons)
                {
                    // Negative bases are stored under their absolute value, and a later entry with
                    // the same key replaces an earlier one.
                    comparisonDefaults[Math.Abs(comparison.Base)] = comparison.Compared;

                    // A single-target comparison with a positive base can also be looked up in
                    // reverse. Base 5 with Compared {9} adds 9 -> {5}, which may overwrite, or be
                    // overwritten by, other entries keyed 9.
                    if (comparison.Compared.Length == 1 && comparison.Base > 0)
                    {
                        comparisonDefaults[comparison.Compared[0]] = new int[] { comparison.Base };
                    }
                }
            }
        }

        private Dictionary<int, IEnumerable<GraphSeriesEntry>> colChartDefaults
            = new Dictionary<int, IEnumerable<GraphSeriesEntry>>(new ReserverProIdComparer());

        private Dictionary<int, int[]> comparisonDefaults = new Dictionary<int, int[]>(new ReserverProIdComparer());

        public IEnumerable<GraphSeriesEntry> Get(string chartType, params CatalogItemReference[] sources)
        {
            // Only the first source matters. The result is null when there is no source, when its
            // type is not Triangle or Forecast, or when no default is stored for its id.
            var firstRef = sources == null ? null : sources.FirstOrDefault();
            if (firstRef == null)
            {
                return null;
            }

            if (firstRef.ObjectType == ObjectTypes.Triangle || firstRef.ObjectType == ObjectTypes.Forecast)
            {
                colChartDefaults.TryGetValue(firstRef.RPID, out var result);
                return result;
            }
            else
            {
                return null;
            }
        }

        public IEnumerable<int> GetComparisonSet(CatalogItemReference baseRef)
        {
            if (baseRef == null)
            {
                return null;
            }

            // An LDF reference with no exact match retries with its id modulo 1000, so 42017 falls
            // back to 17. A null result means no set was found.
            if (!comparisonDefaults.TryGetValue(baseRef.RPID, out var result) && baseRef.ObjectType == ObjectTypes.LDF)
            {
                comparisonDefaults.TryGetValue(baseRef.RPID % 1000, out result);
            }
            return result;
        }

        public class SystemChartOptionsEntry
        {
            public HashSet<int> tables;
            public SystemChartOptions options;
        }

        public class SystemChartOptions
        {
            public IList<GraphSeriesEntry> SelectedSeries;
        }

        public class ChartComparisonEntry
        {
            public int Base;
            public int[] Compared;
        }
    }
}
