/*
 * Splits the catalog's exhibits into two lists, those that show statistics and those that don't,
 * and lets the user move selected exhibits between them with two commands. The constructor reads
 * the current visibility map from the given DeterministicSettingsVM. Any exhibit whose Rpid is
 * missing from that map starts in the without list. Each command is enabled by a public flag that
 * outside code sets, and it moves whatever outside code has put in the matching selection
 * collection. SaveChanges rebuilds the whole map from both lists.
 */
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Belnevan.Client.Common;
namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class DisplayStatisticsVm : DialogViewModel, INotifyPropertyChanged
    {
        private readonly ProjectViewModel _projectViewModel;
        private readonly ICollectionView _exhibitsWithoutStatsItems;
        private readonly ICollectionView _exhibitsWithStatsItems;
        /// <summary>
        /// Backing lists for the two collection views. Adding to or removing from them updates
        /// anything bound to the views, because ObservableCollection raises change events.
        /// </summary>
        private readonly ObservableCollection<ExhibitDescriptionData> _withoutStatistics;
        private readonly ObservableCollection<ExhibitDescriptionData> _withStatistics;
        private bool _canDisplayStatistics;
        private bool _canHideStatistics;
        private DeterministicSettingsVM _deterministicSettingsVM;

        public DisplayStatisticsVm(DeterministicSettingsVM deterministicSettingsVM)
        {
            _deterministicSettingsVM = deterministicSettingsVM;
            _projectViewModel = ObjectManager.Instance.ProjectModel;

            _withoutStatistics = new ObservableCollection<ExhibitDescriptionData>();
            _withStatistics = new ObservableCollection<ExhibitDescriptionData>();

            foreach (var exhibitDescriptionData in GetExhibits())
            {
                bool displayStats;
                // Each exhibit lands in exactly one list here. For example, with a map of {3:
                // true, 7: false}, exhibit 3 goes to the with list, 7 goes to the without list,
                // and an exhibit 12 not in the map also goes to the without list.
                if (_deterministicSettingsVM.StatisticsVisibilityDictionary.TryGetValue(exhibitDescriptionData.Rpid, out displayStats))
                {
                    if (displayStats)
                        _withStatistics.Add(exhibitDescriptionData);
                    else
                        _withoutStatistics.Add(exhibitDescriptionData);
                }
                else
                    _withoutStatistics.Add(exhibitDescriptionData);
            }

            // GetDefaultView returns the default view shared by every binding to the same
            // collection. Any sorting or filtering applied to it also affects the order that
            // GetStatisticsVisibility reads.
            _exhibitsWithoutStatsItems = CollectionViewSource.GetDefaultView(_withoutStatistics);
            _exhibitsWithStatsItems = CollectionViewSource.GetDefaultView(_withStatistics);

            SelectedExhibitsWithoutStatistics = new ObservableCollection<ExhibitDescriptionData>();
            SelectedExhibitsWithStatistics = new ObservableCollection<ExhibitDescriptionData>();

            // The canExecute delegates only read the CanDisplayStatistics and CanHideStatistics
            // flags, so the commands re-query them when those setters raise CanExecuteChanged.
            DisplayStatisticsOnExhibitCommand = new DelegateCommand(DisplayStatisticsOnExhibit, CanDisplayStatisticsOnExhibit);
            HideStatisticsOnExhibitCommand = new DelegateCommand(HideStatisticsOnExhibit, CanHideStatisticsOnExhibit);
        }

        public ExhibitDescriptionData SelectedExhibitWithoutStatsItem { get; set; }

        public ExhibitDescriptionData SelectedExhibitWithStatsItem { get; set; }
        public ICollectionView ExhibitsWithoutStatsItems
        {
            get { return _exhibitsWithoutStatsItems; }
        }
        public ICollectionView ExhibitsWithStatsItems
        {
            get { return _exhibitsWithStatsItems; }
        }

        ProjectViewModel ProjectViewModel
        {
            get { return _projectViewModel; }
        }

        public bool CanDisplayStatistics
        {
            get { return _canDisplayStatistics; }
            set
            {
                // Returning early on an unchanged value avoids raising CanExecuteChanged for no
                // reason.
                if (_canDisplayStatistics == value)
                    return;
                _canDisplayStatistics = value;
                ((DelegateCommand)DisplayStatisticsOnExhibitCommand).RaiseCanExecuteChanged();
            }
        }
        public bool CanHideStatistics
        {
            get { return _canHideStatistics; }
            set
            {
                if (_canHideStatistics == value)
                    return;
                _canHideStatistics = value;
                ((DelegateCommand)HideStatisticsOnExhibitCommand).RaiseCanExecuteChanged();
            }
        }
        public ObservableCollection<ExhibitDescriptionData> SelectedExhibitsWithoutStatistics { get; private set; }
        public ObservableCollection<ExhibitDescriptionData> SelectedExhibitsWithStatistics { get; private set; }
        public ICommand DisplayStatisticsOnExhibitCommand { get; private set; }
        public ICommand HideStatisticsOnExhibitCommand { get; private set; }

        /// <summary>
        /// Returns an empty sequence when the engine has no catalog. The Select is deferred, so
        /// CreateExhibitEntry, with its table-definition lookup, runs again each time the result is
        /// enumerated.
        /// </summary>
        internal static IEnumerable<ExhibitDescriptionData> GetExhibits()
        {
            var catalog = global::Solrotec.ReservePro.Services.XEngine.GetCatalog();
            if (catalog == null)
                return Enumerable.Empty<ExhibitDescriptionData>();
            var exhibits = catalog.TraverseLeafs()
                .Where(ci => ci.DataObjectType == CatalogDataObjectType.Exhibit)
                .Select(CreateExhibitEntry);

            return exhibits;
        }

        private static ExhibitDescriptionData CreateExhibitEntry(CatalogItem ci)
        {
            // The table definition is looked up by the catalog Id. The entry's Rpid comes from
            // DisplayId, and that Rpid is the key used in the visibility map.
            var tableDef = global::Solrotec.ReservePro.Services.XEngine.GetTableDefinition(ci.Id);
            return new ExhibitDescriptionData()
            {
                Rpid = ci.DisplayId,
                ExhibitType = tableDef.ExhibitType,
                ExhibitName = ci.Name
            };
        }

        private void DisplayStatisticsOnExhibit()
        {
            // Iterates over a copy, so the loop keeps going even if the selection collection
            // changes while items move between the lists.
            foreach (var exhibit in SelectedExhibitsWithoutStatistics.ToList())
            {
                _withoutStatistics.Remove(exhibit);
                _withStatistics.Add(exhibit);
            }

            // Both selections are cleared because the moved items no longer belong to the list
            // they were selected in.
            SelectedExhibitsWithoutStatistics.Clear();
            SelectedExhibitsWithStatistics.Clear();
            SelectedExhibitWithoutStatsItem = null;
            SelectedExhibitWithStatsItem = null;

            // Notifies bindings for the commands, the views and the single-selection properties.
            // Those selection properties are auto-properties and raise nothing themselves when
            // they are set to null.
            FirePropertyChanged("DisplayStatisticsOnExhibitCommand");
            FirePropertyChanged("HideStatisticsOnExhibitCommand");
            FirePropertyChanged("ExhibitsWithoutStatsItems");
            FirePropertyChanged("ExhibitsWithStatsItems");
            FirePropertyChanged("SelectedExhibitWithoutStatsItem");
            FirePropertyChanged("SelectedExhibitWithStatsItem");
        }

        bool CanDisplayStatisticsOnExhibit()
        {
            return CanDisplayStatistics;
        }

        /// <summary>
        /// Mirror of DisplayStatisticsOnExhibit: moves the selected with-statistics exhibits back
        /// to the without list and resets the selections in the same way.
        /// </summary>
        private void HideStatisticsOnExhibit()
        {
            foreach (var exhibit in SelectedExhibitsWithStatistics.ToList())
            {
                _withStatistics.Remove(exhibit);
                _withoutStatistics.Add(exhibit);
            }

            SelectedExhibitsWithoutStatistics.Clear();
            SelectedExhibitsWithStatistics.Clear();
            SelectedExhibitWithoutStatsItem = null;
            SelectedExhibitWithStatsItem = null;

            FirePropertyChanged("DisplayStatisticsOnExhibitCommand");
            FirePropertyChanged("HideStatisticsOnExhibitCommand");
            FirePropertyChanged("ExhibitsWithoutStatsItems");
            FirePropertyChanged("ExhibitsWithStatsItems");
            FirePropertyChanged("SelectedExhibitWithoutStatsItem");
            FirePropertyChanged("SelectedExhibitWithStatsItem");
        }

        bool CanHideStatisticsOnExhibit()
        {
            return CanHideStatistics;
        }

        /// <summary>
        /// Replaces the map instead of merging into it, so entries whose Rpid no longer appears in
        /// the catalog are dropped. For example, {5: true, 9: false} with only exhibit 5 listed
        /// saves as {5: true}. ToDictionary throws if the same Rpid occurs twice across the two
        /// lists.
        /// </summary>
        public override void SaveChanges()
        {
            _deterministicSettingsVM.StatisticsVisibilityDictionary = GetStatisticsVisibility().ToDictionary(s => s.Item1, s => s.Item2);
        }

        private IEnumerable<Tuple<int, bool>> GetStatisticsVisibility()
        {
            // Yields every with-statistics exhibit as true, followed by every without exhibit as
            // false, in each view's current order.
            return _exhibitsWithStatsItems.Cast<ExhibitDescriptionData>()
                .Select(e => Tuple.Create(e.Rpid, true))
                .Concat(_exhibitsWithoutStatsItems.Cast<ExhibitDescriptionData>().Select(e => Tuple.Create(e.Rpid, false)));
        }

    }
}
