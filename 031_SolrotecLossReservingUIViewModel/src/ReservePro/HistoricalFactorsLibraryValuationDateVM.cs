/*
 * Dialog view model for editing the month and year of a set of historical factors library
 * valuation dates. Saving is enabled only when every entry has both parts, the year is in range
 * and no valuation date repeats. The constructor hooks CollectionChanged before adding the
 * entries, so each one gets a PropertyChanged handler. Month or year edits then call
 * UpdateSaveStatus to re-evaluate saving. MonthList supplies the month numbers offered as choices.
 */
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class HistoricalFactorsLibraryValuationDateVM : DialogViewModel
    {
        public HistoricalFactorsLibraryValuationDateVM( IEnumerable<HistoricalFactorsLibraryValuationDate> hflvdList)
        {
            HistoricalFactorsLibraries = new ObservableCollection<HistoricalFactorsLibraryValuationDate>();
            // Subscribing before the loop matters: entries added earlier would never get
            // Item_PropertyChanged attached, so editing them would not refresh the save state.
            HistoricalFactorsLibraries.CollectionChanged += HistoricalFactorsLibraries_CollectionChanged;

            foreach (var hflValuationDate in hflvdList)
            {
                HistoricalFactorsLibraries.Add(hflValuationDate);
            }
        }
        public ObservableCollection< HistoricalFactorsLibraryValuationDate > HistoricalFactorsLibraries { get; set; }
        public string CancelButtonContent { get; set; }

        protected override bool CanSave(Window arg)
        {
            // A missing month or year disables saving before any range or duplicate test runs.
            if (this.HistoricalFactorsLibraries.Any(x1 => x1.Month == null))
                return false;

            if (this.HistoricalFactorsLibraries.Any(x1 => x1.Year == null))
                return false;

            // Years must lie in 1901 to 2999 inclusive; for example 1900 or 3000 disables saving.
            if (this.HistoricalFactorsLibraries.Any(x1 => x1.Year < 1901))
                return false;

            if (this.HistoricalFactorsLibraries.Any(x1 => x1.Year > 2999))
                return false;

            if (this.HistoricalFactorsLibraries.Select(item => item.Month.HasValue).ToList().Count != this.HistoricalFactorsLibraries.Count)
                return false;

            if (this.HistoricalFactorsLibraries.Select(item => item.Year.HasValue).ToList().Count != this.HistoricalFactorsLibraries.Count)
                return false;

            // Rejects duplicates: two entries with the same ValuationDate give a distinct count of
            // 1 against a collection count of 2, so saving stays disabled. An empty collection
            // passes every check and returns true.
            if (this.HistoricalFactorsLibraries.Select(item => item.ValuationDate.Value ).Distinct().ToList().Count != this.HistoricalFactorsLibraries.Count)
                return false;
            else { return true; }
        }



        private void HistoricalFactorsLibraries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Attaches the handler to added items and detaches it from removed ones, so only
            // entries currently in the collection drive the save state.
            if (e.NewItems != null)
            {
                foreach (System.Object item in e.NewItems)
                {
                    ((HistoricalFactorsLibraryValuationDate)item).PropertyChanged += Item_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (System.Object item in e.OldItems)
                {
                    ((HistoricalFactorsLibraryValuationDate)item).PropertyChanged -= Item_PropertyChanged;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only month and year edits re-check saving; every other property change is ignored.
            if(e.PropertyName == HistoricalFactorsLibraryValuationDate.MonthPropertyName
                || e.PropertyName == HistoricalFactorsLibraryValuationDate.YearPropertyName)
            {
                UpdateSaveStatus();
            }
        }
    }

    public class MonthList : ObservableCollection<object>
    {
        public MonthList()
        {
            // Populate with the month numbers 1 to 12 as strings
            for (var i = 1; i < 13; i++)
            {
                // Items are strings, not integers, and are formatted with the invariant culture so
                // the text is the same under any locale.
                Add(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

    }
}
