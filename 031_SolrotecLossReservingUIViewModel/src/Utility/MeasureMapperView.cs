/*
 * View model for a dialog that picks, names and saves a measure mapper within a chosen workspace.
 * The constructor turns server DTOs into MeasureMapper objects, preselects one by id, and hooks
 * the default collection view over the workspaces so that moving to another workspace reloads the
 * mapper list from the project controller and clears the selection. SelectedMapper and
 * CurrentMapperName feed each other: choosing a mapper copies its name and description, and typing
 * a name that matches a loaded mapper selects it. That selection decides whether a save creates a
 * new mapper or overwrites one, and CheckIfShouldOverwrite asks the user only in the overwrite
 * case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ZentaBex.DesktopIntegration.Dtos;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    public class MeasureMappersViewModel : INotifyPropertyChanged
    {
        private readonly MeasureMapper _internalMapper = new MeasureMapper { IsNew = true };
        #region Properties

        public ObservableCollection<MeasureMapper> MappersFromServer { get; private set; }
        public ObservableCollection<WorkspaceDto> Databases { get; private set; }

        private string _currentMapperName;
        private string _currentMapperDescription;
        private readonly ICollectionView _databaseCollectionView;
        private ProjectController _projectController;
        private string _currentDatabaseName;
        private bool _isSaveEnabled;
        private MeasureMapper _selectedMapper;
        public int CurrentDatabaseId { get; set; }

        public int? CurrentMapperId
        {
            get
            {
                // Null when nothing is selected, which is also when IsCreatingNewMapper is true.
                return SelectedMapper?.MapperId;
            }
        }

        public string CurrentMapperName
        {
            get
            {
                return _currentMapperName;
            }
            set
            {
                if (_currentMapperName != value)
                {
                    _currentMapperName = value;
                    NotifyPropertyChanged("CurrentMapperName");

                    IsSaveEnabled = !string.IsNullOrEmpty(_currentMapperName);

                    if (string.IsNullOrEmpty(_currentMapperName))
                    {
                        IsSaveEnabled = false;
                        return;
                    }

                    // A name that matches no loaded mapper sets SelectedMapper to null, so the
                    // save counts as new. The equality guards in both setters stop the round trip
                    // between this setter and SelectedMapper.
                    IsSaveEnabled = true;

                    // Check for existing save option, and change the save dropdown accordingly.
                    SelectedMapper = MappersFromServer.FirstOrDefault(m => m.Name == _currentMapperName);
                }
            }
        }

        public string CurrentMapperDescription
        {
            get
            {
                return _currentMapperDescription;
            }
            set
            {
                if (_currentMapperDescription != value)
                {
                    _currentMapperDescription = value;
                    NotifyPropertyChanged("CurrentMapperDescription");
                }
            }
        }

        public bool IsCreatingNewMapper
        {
            get
            {
                // No selection means a save would create a mapper, so CheckIfShouldOverwrite skips
                // its prompt.
                return SelectedMapper == null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public string CurrentDatabaseName
        {
            get
            {
                return _currentDatabaseName;
            }
            set
            {
                if (_currentDatabaseName != value)
                {
                    _currentDatabaseName = value;
                    NotifyPropertyChanged("CurrentDatabaseName");
                }
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return _isSaveEnabled;
            }
            set
            {
                if (_isSaveEnabled != value)
                {
                    _isSaveEnabled = value;
                    NotifyPropertyChanged("IsSaveEnabled");
                }
            }
        }

        public MeasureMapper SelectedMapper
        {
            get
            {
                return _selectedMapper;
            }
            set
            {
                if (_selectedMapper != value)
                {
                    _selectedMapper = value;
                    NotifyPropertyChanged("SelectedMapper");

                    // Clearing the selection keeps the typed name and description, so the
                    // workspace handler clears them itself.
                    if (value != null)
                    {
                        CurrentMapperName = value.Name;
                        CurrentMapperDescription = value.Description;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Each DTO must carry a MapperId, because the transform reads MapperId.Value. A
        /// selectedMapperId that matches no loaded mapper leaves nothing selected.
        /// </summary>
        public MeasureMappersViewModel(IEnumerable<MeasureMapperDTO> mappers, int? selectedMapperId, ProjectController projectController)
        {
            {
                _projectController = projectController;

                // Stored in a local so that the workspace-change handler can reuse the same
                // conversion, including the switch of LastModifyDate to local time.
                Func<MeasureMapperDTO, MeasureMapper> measureTransform = m =>
                    new MeasureMapper
                    {
                        MapperId = m.MapperId.Value,
                        Name = m.Name,
                        Description = m.Description,
                        LastModifiedBy = m.LastModifyBy,
                        LastModifiedDate = m.LastModifyDate.ToLocalTime()
                    };

                MappersFromServer = new ObservableCollection<MeasureMapper>(mappers.Select(measureTransform));

                if (selectedMapperId != null)
                {
                    var measureToSelect = MappersFromServer.FirstOrDefault(m => m.MapperId == selectedMapperId.Value);
                    if (measureToSelect != null)
                    {
                        SelectedMapper = measureToSelect;
                    }
                }

                Databases = new ObservableCollection<WorkspaceDto>(_projectController.Workspaces);

                // The backing field is set directly, so this initial value raises no change
                // notification.
                _currentDatabaseName = _projectController.SelectedWorkspace.WorkspaceName;
                CurrentDatabaseId = _projectController.SelectedWorkspace.WorkspaceId;
                // The default view is the one that controls bound to Databases share, so picking a
                // workspace in the UI moves its CurrentItem.
                _databaseCollectionView = CollectionViewSource.GetDefaultView(Databases);

                // Set current index to match workspace dto
                _databaseCollectionView.MoveCurrentTo(Databases.FirstOrDefault(d => d.WorkspaceId == CurrentDatabaseId));

                // On a workspace change the handler records the new name and id, awaits that
                // workspace's mappers, replaces the collection, and then clears the current
                // mapper.
                _databaseCollectionView.CurrentChanged += async (s, e) =>
                {
                    var workspace = _databaseCollectionView.CurrentItem as WorkspaceDto;

                    CurrentDatabaseName = workspace.WorkspaceName;
                    CurrentDatabaseId = workspace.WorkspaceId;

                    var measureMappers = await _projectController.GetMeasureMappersFromDb(workspace.WorkspaceId);
                    // The property now points to a new collection instance rather than a changed
                    // one, so bindings learn of it only through the notification on the next line.
                    MappersFromServer = new ObservableCollection<MeasureMapper>(measureMappers.Select(measureTransform));
                    NotifyPropertyChanged("MappersFromServer");

                    // Clearing the name first also turns IsSaveEnabled off.
                    CurrentMapperName = null;
                    CurrentMapperDescription = null;
                    SelectedMapper = null;
                };
            }

            // Set initial values based on selected mapper
            if (SelectedMapper == null)
            {
                // When a mapper was preselected, setting its name through CurrentMapperName has
                // already turned saving on.
                IsSaveEnabled = false;
            }
        }

        /// <summary>
        /// Returns true at once for a new mapper; otherwise it shows a Yes/No box and returns true
        /// only for Yes.
        /// </summary>
        public bool CheckIfShouldOverwrite()
        {
            if (IsCreatingNewMapper)
            {
                return true;
            }

            const string caption = "Overwrite Measure Mapper";

            var prompt = MessageBox.Show("Do you want to overwrite the Measure Mapper?",
                caption,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            return prompt == MessageBoxResult.Yes;
        }
    }

    /// <summary>
    /// Display model of one mapper. Only Name raises a change notification, and only while IsNew is
    /// true.
    /// </summary>
    public class MeasureMapper : INotifyPropertyChanged
    {
        public MeasureMapper()
        {
            // Empty strings rather than null give string comparisons and bindings a value before
            // any data is set.
            Name = string.Empty;
            Description = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public int MapperId { get; set; }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    if (IsNew)
                    {
                        NotifyPropertyChanged("Name");
                    }
                }
            }
        }
        public string Description { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool IsNew { get; set; }

        private void NotifyPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
