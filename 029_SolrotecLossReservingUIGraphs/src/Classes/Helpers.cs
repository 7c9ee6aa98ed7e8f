/*
 * Keeps a chart's palette in step with its series, and offers a polling wait. PaletteSourceFixed
 * subscribes to additions and removals in the chart's Series collection. For each added series it
 * also subscribes to its adapter's IsEnabled changes. Every such event rebuilds ChartBase.Palette
 * through the virtual FillPalleteBySeries and then runs the supplied update callback.
 * PaletteSourceDynamic overrides the rebuild to give one colour to each visible series, ordered by
 * the adapters' Order values. Wait.For blocks the caller until a condition holds or a timeout
 * passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
    /// <summary>
    /// The base constructor calls FillPalleteBySeries, so this override already runs while the
    /// object is being constructed.
    /// </summary>
    internal class PaletteSourceDynamic : PaletteSourceFixed
    {
        public PaletteSourceDynamic(IList<Configs.ColorEntry> entries, IChartBaseVM chartBase, Action updateStrategy)
            : base(entries, chartBase, updateStrategy)
        {
        }

        public override void FillPalleteBySeries()
        {
            // Only visible method series take part, and they are taken in SourceIndex order so
            // that the same set of series gets the same colours.
            var items = ChartBase.Series
                .OfType<IMethodChartSeriesVM<Data.Interfaces.IDataAdapter>>()
                .Where(a => a.Adapter.IsVisible)
                .OrderBy(a => a.SourceIndex).ToList();
            var order = items.Select(a => a.Adapter.Order).ToArray();
            var data = new List<Configs.ColorEntry>();

            for (int i = 0; i < items.Count; i++)
            {
                // Colours are dealt out cyclically: with entries A and B and three visible series,
                // data becomes A, B, A. Entries must hold at least one colour whenever a series is
                // visible, or the modulo by zero throws.
                data.Add(Entries[i % Entries.Count]);
            }

            // Bubble sort on the adapters' Order values, swapping the colour list in step so each
            // colour stays with its series. Example: orders 2, 0, 1 with colours A, B, A end as 0,
            // 1, 2 with B, A, A. The strict comparison never swaps equal orders, so the loop ends.
            while (!IsSorted(order))
            {
                for (int i = 1; i < order.Length; i++)
                {
                    if (order[i] < order[i - 1])
                    {
                        var swap = order[i];
                        order[i] = order[i - 1];
                        order[i - 1] = swap;

                        var sw = data[i];
                        data[i] = data[i - 1];
                        data[i - 1] = sw;
                    }
                }
            }

            // The palette is replaced as a whole, and only then is the callback run so the chart
            // picks up the new colours.
            ChartBase.Palette.Clear();
            ChartBase.Palette.AddRange(data);
            UpdateStrategy.Invoke();
        }

        private bool IsSorted(int[] items)
        {
            for (int i = 1; i < items.Length; i++)
            {
                if (items[i] < items[i - 1]) return false;
            }

            return true;
        }
    }

    internal class PaletteSourceFixed : IPaletteSource
    {
        protected readonly IList<Configs.ColorEntry> Entries;

        protected IChartBaseVM ChartBase;
        protected Action UpdateStrategy;

        /// <summary>
        /// One watcher per added series, tagged with that series as Owner so ItemsRemoved can find
        /// and end it.
        /// </summary>
        private readonly List<AnonymousDisposable> _seriesWatchers;

        /// <summary>
        /// The series collection's add and remove subscriptions, ended by Dispose.
        /// </summary>
        private readonly IDisposable _itemsAdded;
        private readonly IDisposable _itemsRemoved;

        public PaletteSourceFixed(IList<Configs.ColorEntry> entries, IChartBaseVM chartBase, Action updateStrategy)
        {
            Entries = entries;
            ChartBase = chartBase;
            UpdateStrategy = updateStrategy;
            _seriesWatchers = new List<AnonymousDisposable>();

            _itemsAdded = ChartBase.Series.WhenItemsAdded(ItemsAdded);
            _itemsRemoved = ChartBase.Series.WhenItemsRemoved(ItemsRemoved);

            FillPalleteBySeries();
        }

        private void ItemsAdded(ObservableCollection<IChartSeriesBaseVM> chartSeriesBaseVms, IList list)
        {
            foreach (var baseVm in list.OfType<IChartSeriesBaseVM<Data.Interfaces.IDataAdapter>>())
            {
                // Any IsEnabled change on the series' adapter rebuilds the palette; the returned
                // subscription is kept so it can be ended when the series leaves the collection.
                _seriesWatchers.Add((AnonymousDisposable)baseVm.Adapter.WhenPropertyChanged(x => x.IsEnabled, (adapter) =>
                {
                    FillPalleteBySeries();
                }, baseVm));
            }

            FillPalleteBySeries();
        }

        private void ItemsRemoved(ObservableCollection<IChartSeriesBaseVM> chartSeriesBaseVms, IList list)
        {
            foreach (var baseVM in list.OfType<IChartSeriesBaseVM<Data.Interfaces.IDataAdapter>>())
            {
                // SingleOrDefault throws if one series owns two watchers, as after being added
                // twice; a series with no watcher yields null, which Dispose skips and Remove
                // ignores.
                var disposable = _seriesWatchers.SingleOrDefault(x => x.Owner == baseVM);
                disposable?.Dispose();
                _seriesWatchers.Remove(disposable);
            }

            FillPalleteBySeries();
        }

        /// <summary>
        /// The base version ignores the series and copies every configured entry into the palette
        /// as it stands.
        /// </summary>
        public virtual void FillPalleteBySeries()
        {
            ChartBase.Palette.Clear();
            ChartBase.Palette.AddRange(Entries);
            UpdateStrategy.Invoke();
        }

        public void Dispose()
        {
            // The collection subscriptions end first, so no further add or remove event can start
            // a rebuild while ChartBase and the callback are being cleared.
            _itemsAdded.Dispose();
            _itemsRemoved.Dispose();
            ChartBase = null;
            _seriesWatchers.ForEach(x => x.Dispose());
            _seriesWatchers.Clear();
            UpdateStrategy = null;
        }
    }

    internal static class Wait
    {
        private const int Timeout = 5000;

        /// <summary>
        /// Checks the predicate every 100 ms for up to Timeout milliseconds, blocking the calling
        /// thread. The result comes from one more fresh evaluation after the loop, so true is
        /// returned if the condition holds after the last sleep even when the time has run out.
        /// </summary>
        public static bool For(Func<bool> predecate)
        {
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            while (!predecate.Invoke())
            {
                if (stopWatch.ElapsedMilliseconds >= Timeout)
                {
                    break;
                }

                System.Threading.Thread.Sleep(100);
            }

            return predecate.Invoke();
        }
    }
}
