/*
 * Mirrors a chart configuration's style models as a notifying list of adapters, and tracks the
 * selected adapter and the date format of its x-axis. The constructor builds the list, picks a
 * selection and subscribes to the add, remove, reset and replace notifications of the
 * configuration's collection, so the handlers below keep the list in step with the source. Save
 * pushes adapter edits back into the configuration and sets a flag so those handlers ignore the
 * notifications it causes. Every subscription goes into Anchors, including one that unlinks the
 * repository from its sources on disposal.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles
{
    internal class StylesRepository : NotifiableBase, IStylesRepository
    {
        private IChartConfiguration _configuration;
        /// <summary>
        /// Owner token for the subscription to the selected adapter's Entry. DisposeByOwner can
        /// then drop just that subscription and leave the other anchors in place.
        /// </summary>
        private readonly object _selectedMark = new object();
        private IStyleConfigModelAdapter _selectedStyle;
        private string _dateFormat;
        /// <summary>
        /// True only while Save runs, so the collection changes Save makes are not mirrored back
        /// into Styles.
        /// </summary>
        private bool _disableUpdatesFromSource;
        private IDisposable _selectedChangedSubscription;

        public StylesRepository(IChartConfiguration configuration)
        {
            _configuration = configuration;
            // Without a style collection the list starts empty, nothing is subscribed and
            // SelectedStyle stays null.
            if (configuration.Styles != null)
            {
                Styles = new NotifyCollection<IStyleConfigModelAdapter>(configuration.Styles.Select(a => new StyleConfigModelAdapter(a)));
                Anchors.Add(configuration.Styles.WhenItemsAdded(ConfigItemsAdded));
                Anchors.Add(configuration.Styles.WhenItemsRemoved(ConfigItemsRemoved));
                Anchors.Add(configuration.Styles.WhenReset(ConfigItemsReset));
                Anchors.Add(configuration.Styles.WhenReplace(ConfigItemsReplace));

                if (configuration.SelectedStyle != null)
                {
                    // SingleOrDefault throws if two adapters share the Id. If no adapter matches,
                    // the first adapter is used, and First throws on an empty list.
                    SelectedStyle = Styles.SingleOrDefault(a => a.Entry.Id == configuration.SelectedStyle.Id);
                    if (SelectedStyle == null)
                        SelectedStyle = Styles.First();
                }
                else
                {
                    // With no configured selection, the Id 0 adapter is chosen. If none exists, a
                    // "Default" style with Id 0 is created and added to the adapters only; Save
                    // later adds it to the configuration.
                    var value = Styles.SingleOrDefault(x => x.Entry.Id == 0);
                    SelectedStyle = value ?? new StyleConfigModelAdapter(new StyleConfigModel {Name = "Default", ChartBackground = string.Empty, Id = 0});
                    if (value == null)
                    {
                        Styles.Add(SelectedStyle);
                    }
                }

                // Seeds the date format once. The SelectedStyle setter's subscription keeps it
                // current after that.
                DateFormat = SelectedStyle.Entry.XAxisStyle.RowFormat;
                SubscribeForSelectedStyleEntryChanged();
                Anchors.Add(configuration.WhenPropertyChanged(x => x.SelectedStyle, x => OnSelectedStyleChanged()));
                Anchors.Add(Disposable.Create(UnlinkFromSources));
            }
            else
            {
                Styles = new NotifyCollection<IStyleConfigModelAdapter>();
            }
        }

        public string DateFormat
        {
            get { return _dateFormat; }
            set { SetProperty(ref _dateFormat, value); }
        }


        public IStyleConfigModelAdapter SelectedStyle
        {
            get => _selectedStyle;
            set
            {
                // The previous selection's RowFormat subscription is disposed first, so only the
                // current selection drives DateFormat.
                _selectedChangedSubscription?.Dispose();
                SetProperty(ref _selectedStyle, value);
                _selectedChangedSubscription = _selectedStyle.Entry.XAxisStyle.WhenPropertyChanged(x => x.RowFormat, (style) =>
                {
                    DateFormat = style.RowFormat;
                });
            }
        }

        public NotifyCollection<IStyleConfigModelAdapter> Styles { get; }

        public void Save()
        {
            _disableUpdatesFromSource = true;
            foreach (var notify in Styles)
            {
                notify.Save();
            }
            if (_configuration?.Styles != null)
            {
                // Adapters with no model in the configuration are collected before any removal
                // happens. Their models are appended afterwards.
                var adaptersLeft = Styles.Where(x => _configuration.Styles.All(s => s.Id != x.Entry.Id)).ToList();
                // Removes configuration models that no adapter carries. ToList takes a snapshot so
                // the collection is not changed while it is being enumerated.
                foreach (var model in _configuration.Styles.Where(x => Styles.All(s => s.Entry.Id != x.Id)).ToList())
                {
                    _configuration.Styles.Remove(model);
                }

                // Assigning each item back to its own index raises a replace notification for
                // every entry. Listeners can refresh from it, and the flag stops
                // ConfigItemsReplace from acting on it.
                for (int i = 0; i < _configuration.Styles.Count; i++)
                {
                    var item = _configuration.Styles[i];
                    _configuration.Styles[i] = item;
                }
                // For example, with configuration Ids [1, 2] and adapter Ids [2, 3], model 1 is
                // removed, model 2 is re-notified and adapter 3's model is appended.
                _configuration.Styles.AddRange(adaptersLeft.Select(x => x.SourceModel).ToList());

                _configuration.SelectedStyle = SelectedStyle.SourceModel;
            }

            _disableUpdatesFromSource = false;
        }

        private void SubscribeForSelectedStyleEntryChanged()
        {
            Anchors.Add(SelectedStyle.WhenPropertyChanged(x => x.Entry, x => OnSelectedStyleChanged(), _selectedMark));
        }

        private void UnlinkFromSources()
        {
            _selectedChangedSubscription.Dispose();
            _selectedChangedSubscription = null;
            Styles.Clear();
            _configuration = null;
            _selectedStyle = null;
        }

        private void OnSelectedStyleChanged()
        {
            // Drops only the old Entry subscription, then resolves the selection again and
            // subscribes to the new one.
            DisposeByOwner(_selectedMark);
            // Throws unless exactly one adapter carries the configuration's selected Id, or the
            // current selection's Id when the configuration has none.
            var selectedId = _configuration.SelectedStyle?.Id ?? SelectedStyle.Entry.Id;
            SelectedStyle = Styles.Single(x => x.Entry.Id == selectedId);
            SubscribeForSelectedStyleEntryChanged();
        }

        #region Configuration source notification handlers
        private void ConfigItemsAdded(ObservableCollection<StyleConfigModel> from, IList items)
        {
            if (_disableUpdatesFromSource)
                return;
            // Only models whose Id is not already in Styles get a new adapter, so duplicate Ids
            // are skipped.
            foreach (StyleConfigModelAdapter adapter in from model in items.OfType<StyleConfigModel>() where Styles.All(x => x.Entry.Id != model.Id) select new StyleConfigModelAdapter(model))
            {
                Styles.Add(adapter);
            }
        }

        private void ConfigItemsRemoved(ObservableCollection<StyleConfigModel> from, IList items)
        {
            if (_disableUpdatesFromSource)
                return;
            // If the selected style is among the removed models, the selection moves to the Id 0
            // adapter. A new "Default" adapter is created and added when none exists.
            if (items.OfType<StyleConfigModel>().ToList().Any(x => x.Id == SelectedStyle.Entry.Id))
            {
                var fallBack = Styles.FirstOrDefault(x => x.Entry.Id == 0);
                if (fallBack == null)
                {
                    fallBack = new StyleConfigModelAdapter(new StyleConfigModel {ChartBackground = string.Empty, Name = "Default"});
                    Styles.Add(fallBack);
                }
                SelectedStyle = fallBack;
                SelectedStyle.Entry.CopyFrom(SelectedStyle.Entry, false);
            }
            // Single throws if a removed model has no matching adapter or more than one.
            foreach (var adapter in from model in items.OfType<StyleConfigModel>() select Styles.Single(x => x.Entry.Id == model.Id))
            {
                Styles.Remove(adapter);
            }
        }

        private void ConfigItemsReset(ObservableCollection<StyleConfigModel> from)
        {
            if (_disableUpdatesFromSource)
                return;
            // A reset clears the list only and leaves SelectedStyle as it was.
            Styles.Clear();
        }

        private void ConfigItemsReplace(ObservableCollection<StyleConfigModel> from, IList oldList, IList newList)
        {
            if (_disableUpdatesFromSource)
                return;
            foreach (var model in newList.OfType<StyleConfigModel>())
            {
                // Each replacing model passes only its chart background to the adapter with the
                // same Id. Models with an unknown Id are ignored.
                Styles.FirstOrDefault(x => x.Entry.Id == model.Id)?.Import(model.ChartBackground);
            }
        }
        #endregion

    }
}
