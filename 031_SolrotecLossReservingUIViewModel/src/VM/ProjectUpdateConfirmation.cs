/*
 * Dialog view model that collects a change comment and a project name before saving to the
 * selected workspace's database. Setting ProjectName first validates locally (blank, or containing
 * characters invalid in file names), and only then starts an asynchronous uniqueness check through
 * the controller's facade, wrapped in a NotifyTaskCompletion. Result_PropertyChanged handles that
 * check's completion by writing or clearing the ProjectName entry in _errors, which the
 * IDataErrorInfo indexer exposes to bindings. _currentTask, guarded by _taskLock, marks which
 * check is current so late results for older names are dropped. CanSave needs a finished current
 * check and an empty error map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class ProjectUpdateConfirmation : DialogViewModel, INotifyPropertyChanged, IDataErrorInfo
    {
        private string _comment;
        private string _projectName;

        private readonly ProjectController _projectController;
        protected string DbName { get; set; }

        /// <summary>
        /// Validation messages keyed by property name; only "ProjectName" is ever written, and an
        /// empty map is one of the two conditions for saving.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        /// <summary>
        /// Reset to false whenever a new check starts and set true only when the current check
        /// completes, so Save stays disabled while a lookup is in flight.
        /// </summary>
        private bool _hasCheckedNameUniqueness;
        /// <summary>
        /// The most recently started uniqueness check; completions from any other task are ignored,
        /// and null means no check should be honoured.
        /// </summary>
        private NotifyTaskCompletion<bool> _currentTask;
        private readonly object _taskLock = new object();

        public ProjectUpdateConfirmation(ProjectController controller)
        {
            _projectController = controller;
            // Captured once at construction, so HeaderMessage keeps naming this workspace even if
            // the controller's selection changes later.
            DbName = _projectController.SelectedWorkspace.WorkspaceName;
        }

        public string HeaderMessage
        {
            get { return "This project will save to the \"" + DbName+ "\" database. Please provide a short description of the changes you made."; }
        }

        public string OkButtonContent
        {
            get { return "Save"; }
        }

        public string CancelButtonContent
        {
            get { return "Cancel"; }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (SetProperty(ref _projectName, value))
                {
                    // project name cannot be empty
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        // drop the pending uniqueness check so its result is ignored
                        lock (_taskLock)
                        {
                            _currentTask = null;
                        }
                        _errors["ProjectName"] = "Project name cannot be empty";
                        FirePropertyChanged(nameof(ProjectName));
                        UpdateSaveStatus();
                        return;
                    }


                    // project name cannot contain invalid characters for a file name or it will cause issues with saving to a server
                    if (_projectName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                    {
                        lock (_taskLock)
                        {
                            _currentTask = null;
                        }
                        // Any earlier error is overwritten here, so only one ProjectName message
                        // is shown at a time.
                        _errors["ProjectName"] = "A Project Name can't contain any of the following characters:\n\\ / : * ? \" < > |";
                        FirePropertyChanged(nameof(ProjectName));
                        UpdateSaveStatus();
                        return;
                    }

                    // Any error left from the previous value stays in _errors until the uniqueness
                    // result clears or replaces it.
                    _hasCheckedNameUniqueness = false;
                    UpdateSaveStatus();
                    IsUniqueProjectName(value);
                }
                // Also runs when SetProperty reports no change, so the save state is re-evaluated
                // even for an identical value.
                UpdateSaveStatus();
            }
        }

        /// <summary>
        /// No object-level error; all validation is per property through the indexer.
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// Returns null for properties without an entry, which IDataErrorInfo bindings treat as
        /// valid.
        /// </summary>
        public string this[string columnName] => _errors.ContainsKey(columnName) ? _errors[columnName] : null;

        protected override bool CanSave(Window arg)
        {
            // saving stays disabled until the name has been confirmed as unique
            if (!_hasCheckedNameUniqueness) return false;
            return _errors.Count <= 0;
        }

        /// <summary>
        /// Builds the uniqueness request from the current project, overrides only its name, and
        /// makes the new task current; tasks started earlier become stale because their reference
        /// no longer matches _currentTask.
        /// </summary>
        private void IsUniqueProjectName(string projectName)
        {
            int workspaceId = _projectController.SelectedWorkspace.WorkspaceId;
            var projectUniquenessDto = ProjectUniquenessFactory.CreateProjectUniquenessDto(_projectController.ProjectVM);
            projectUniquenessDto.ProjectName = projectName;

            lock (_taskLock)
            {
                _currentTask = new NotifyTaskCompletion<bool>(_projectController.ZentaBexFacade.CheckProjectUniqueness(workspaceId, projectUniquenessDto));
                _currentTask.PropertyChanged += Result_PropertyChanged;
            }
        }

        void Result_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var notifyTask = (NotifyTaskCompletion<bool>) sender;

            lock (_taskLock)
            {
                // this is necessary to prevent the user from updating the project name too fast 
                if (_currentTask != notifyTask)
                {
                    notifyTask.PropertyChanged -= Result_PropertyChanged;
                    return;
                }
            }

            // Notifications raised before completion are ignored and the handler stays attached
            // until the task finishes.
            if (notifyTask.IsCompleted)
            {
                if (notifyTask.Result)
                {
                    // project name is unique
                    if (_errors.ContainsKey("ProjectName"))
                    {
                        _errors.Remove("ProjectName");
                    }
                }
                else
                {
                    // project name is not unique
                    _errors["ProjectName"] = notifyTask.IsFaulted
                        ? notifyTask.ErrorMessage
                        : "A project with the same name, data structure, and valuation date already exists in the database.";
                }
                notifyTask.PropertyChanged -= Result_PropertyChanged;
                // Marked as checked even for a duplicate name; saving is then still blocked by the
                // error entry.
                _hasCheckedNameUniqueness = true;
                FirePropertyChanged(nameof(ProjectName));
                UpdateSaveStatus();
            }
        }
    }
}
