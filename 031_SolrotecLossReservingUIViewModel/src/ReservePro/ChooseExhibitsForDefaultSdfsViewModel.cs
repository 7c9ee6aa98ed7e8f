/*
 * Sorts the catalogue exhibits into two lists, by whether the project says each should get default
 * SDFs. The user then moves selected exhibits across with two commands, and saving reports every
 * exhibit with its flag. The view binds to the two collection views and fills the two selected
 * collections. The commands run only while CanSelect or CanUnselect is set. Every move clears both
 * selections and both flags, so they must be set again before the next move.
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
namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// Holds two lists of exhibits, those that get default selected factors (SDFs) and those that
    /// do not, and moves the selected ones between them, as DisplayStatisticsVm does for
    /// statistics, over the same catalogue exhibits. SaveChanges hands the choice to the project (UpdateExhibitDefaultSdfs).
    /// </summary>
    public class ChooseExhibitsForDefaultSdfsViewModel : DialogViewModel, INotifyPropertyChanged
    {
        private readonly ProjectViewModel _projectViewModel;
        private readonly ObservableCollection<ExhibitDescriptionData> _withoutDefaultSdfs;
        private readonly ObservableCollection<ExhibitDescriptionData> _withDefaultSdfs;
        private bool _canSelect;
        private bool _canUnselect;

        public ChooseExhibitsForDefaultSdfsViewModel(ProjectViewModel projectViewModel)
        {
            // Each exhibit goes into exactly one list, so together the two lists hold the whole
            // catalogue, and moves keep it that way because they only transfer items between the
            // lists.
            _projectViewModel = projectViewModel;
            _withoutDefaultSdfs = new ObservableCollection<ExhibitDescriptionData>();
            _withDefaultSdfs = new ObservableCollection<ExhibitDescriptionData>();

            foreach (var exhibit in DisplayStatisticsVm.GetExhibits())
            {
                if (_projectViewModel.ShouldHaveDefaultSdfs(exhibit))
                    _withDefaultSdfs.Add(exhibit);
                else
                    _withoutDefaultSdfs.Add(exhibit);
            }

            // Default views over the observable collections, so the bound lists show each add and
            // remove made by Move without being rebuilt.
            ExhibitsWithoutDefaultSdfsItems = CollectionViewSource.GetDefaultView(_withoutDefaultSdfs);
            ExhibitsWithDefaultSdfsItems = CollectionViewSource.GetDefaultView(_withDefaultSdfs);

            SelectedExhibitsWithoutDefaultSdfs = new ObservableCollection<ExhibitDescriptionData>();
            SelectedExhibitsWithDefaultSdfs = new ObservableCollection<ExhibitDescriptionData>();

            // Each command's can-execute reads its flag, and the flag setters below raise
            // CanExecuteChanged so that bound buttons ask again.
            SelectCommand = new DelegateCommand(Select, () => CanSelect);
            UnselectCommand = new DelegateCommand(Unselect, () => CanUnselect);
        }

        public ICollectionView ExhibitsWithoutDefaultSdfsItems { get; }
        public ICollectionView ExhibitsWithDefaultSdfsItems { get; }
        public ObservableCollection<ExhibitDescriptionData> SelectedExhibitsWithoutDefaultSdfs { get; private set; }
        public ObservableCollection<ExhibitDescriptionData> SelectedExhibitsWithDefaultSdfs { get; private set; }
        public ICommand SelectCommand { get; private set; }
        public ICommand UnselectCommand { get; private set; }

        public bool CanSelect
        {
            get { return _canSelect; }
            set
            {
                // Raising only on a real change avoids needless can-execute queries when the same
                // value is set twice.
                if (_canSelect == value)
                    return;
                _canSelect = value;
                ((DelegateCommand)SelectCommand).RaiseCanExecuteChanged();
            }
        }

        public bool CanUnselect
        {
            get { return _canUnselect; }
            set
            {
                if (_canUnselect == value)
                    return;
                _canUnselect = value;
                ((DelegateCommand)UnselectCommand).RaiseCanExecuteChanged();
            }
        }

        private void Select()
        {
            Move(SelectedExhibitsWithoutDefaultSdfs, _withoutDefaultSdfs, _withDefaultSdfs);
        }

        private void Unselect()
        {
            Move(SelectedExhibitsWithDefaultSdfs, _withDefaultSdfs, _withoutDefaultSdfs);
        }

        private void Move(IEnumerable<ExhibitDescriptionData> selected, ObservableCollection<ExhibitDescriptionData> from, ObservableCollection<ExhibitDescriptionData> to)
        {
            // The selection is copied first so that the loop keeps working if the selection
            // changes while its items leave the source list.
            foreach (var exhibit in selected.ToList())
            {
                from.Remove(exhibit);
                to.Add(exhibit);
            }
            // After moving two exhibits, nothing is selected in either list and both commands are
            // disabled until the flags are set again.
            SelectedExhibitsWithoutDefaultSdfs.Clear();
            SelectedExhibitsWithDefaultSdfs.Clear();
            CanSelect = false;
            CanUnselect = false;
        }

        public override void SaveChanges()
        {
            // Both lists are sent, so the project gets every exhibit: true for those in the
            // with-SDFs list and false for the rest.
            _projectViewModel.UpdateExhibitDefaultSdfs(_withDefaultSdfs.Select(e => Tuple.Create((ExhibitTypeExhibit)e, true))
                .Concat(_withoutDefaultSdfs.Select(e => Tuple.Create((ExhibitTypeExhibit)e, false))));
        }
    }
}
