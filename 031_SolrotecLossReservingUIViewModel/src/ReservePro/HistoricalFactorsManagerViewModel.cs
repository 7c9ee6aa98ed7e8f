/*
 * Keeps an editable, date-ordered list of clones of the project's historical factors libraries for
 * a grid. Deletes and CSV imports are staged in this view model until CommitChanges writes them to
 * the project. Each import parses a file through the project, merges its rows with rows from
 * earlier imports, rebuilds libraries from them and lays those over a clone of the project's
 * library dictionary, keeping deleted libraries out. The grid collection and its view are then
 * replaced, and each library keeps its earlier Display flag. Commit applies imports, deletes and
 * the list to the project, then clears the staging fields so the next import starts from a fresh
 * clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// Historical Factors Manager content view model.
    /// </summary>
    public class HistoricalFactorsManagerViewModel : BindableBase
    {
        /// <summary>
        /// Clones shown in the grid, newest valuation date first. Import and
        /// InitializeHistoricalFactorsLibraryList replace this object with a new instance, so the
        /// grid must follow it through HistoricalFactorsLibraries.
        /// </summary>
        private ObservableCollection<HistoricalFactorsLibrary> _historicalFactorsLibraries;
        /// <summary>
        /// Default view over the current _historicalFactorsLibraries, taken again whenever that
        /// collection is replaced.
        /// </summary>
        private ICollectionView _hflCollectionView;
        private readonly ProjectViewModel _projectViewModel;
        /// <summary>
        /// Grid items removed by Delete since the last commit. They are clones, so they are later
        /// matched by name, type and valuation date rather than by reference.
        /// </summary>
        private readonly List<HistoricalFactorsLibrary> _deletedHistoricalFactorsLibrary;
        /// <summary>
        /// Content goes out as PickFileOptions and is read back as the chosen file name string once
        /// Raise returns.
        /// </summary>
        public InteractionRequest<Confirmation> FileOpenRequest { get; private set; }
        /// <summary>
        /// Parsed import rows accumulated across every import since the last commit, keyed by
        /// source name and then factor usage name. Null until the first import.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<HistoricalFactor>>> _importedHistoricalFactors;
        /// <summary>
        /// Working copy of the project's libraries with all imports merged in. It is cloned from
        /// the project on the first import after each commit so the project's own dictionary is
        /// not altered before commit.
        /// </summary>
        private Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> _importedHistoricalFactorsLib;

        /// <summary>
        /// Initializes a new instance of the HistoricalFactorsManagerViewModel class.
        /// </summary>
        ///
        /// <param name="projectViewModel"> The project view model. </param>
        public HistoricalFactorsManagerViewModel(ProjectViewModel projectViewModel)
        {
            // Must be set before InitializeHistoricalFactorsLibraryList, which reads the project's
            // library dictionary.
            _projectViewModel = projectViewModel;
            InitializeHistoricalFactorsLibraryList();

            DisplayDeletingErrorMessage = new InteractionRequest<Notification>();
            HistoricalFactorsLibrarySavedNotification = new InteractionRequest<Notification>();
            HistoricalFactorsLibraryOverwriteConfirmation = new InteractionRequest<Confirmation>();
            _deletedHistoricalFactorsLibrary = new List<HistoricalFactorsLibrary>();

            SaveHistoricalFactorsLibraryCommand = new DelegateCommand(SaveHistoricalFactorsLibraries);
            ExportHistoricalFactorsCommand = new DelegateCommand(ExportHistoricalFactors);
            ImportHistoricalFactorsCommand = new DelegateCommand(ImportHistoricalFactors);
            FileOpenRequest = new InteractionRequest<Confirmation>();
        }

        public virtual ProjectViewModel ProjectViewModel
        {
            get { return _projectViewModel; }
        }

        /// <summary>
        /// Gets a collection view of historical factors libraries.
        /// </summary>
        ///
        /// <value>
        /// A collection view of historical factors libraries.
        /// </value>
        public ICollectionView HistoricalFactorsLibraries
        {
            get
            {
                return _hflCollectionView;
            }
            set
            {
                _hflCollectionView = value;
                OnPropertyChanged(() => HistoricalFactorsLibraries);
            }
        }

        /// <summary>
        /// Carries every error notification raised in this class: commit, delete and import errors.
        /// </summary>
        public InteractionRequest<Notification> DisplayDeletingErrorMessage { get; private set; }
        /// <summary>
        /// Also carries import failures and import success, not only save messages.
        /// </summary>
        public InteractionRequest<Notification> HistoricalFactorsLibrarySavedNotification { get; private set; }
        public InteractionRequest<Confirmation> HistoricalFactorsLibraryOverwriteConfirmation { get; private set; }

        public System.Windows.Input.ICommand SaveHistoricalFactorsLibraryCommand { get; private set; }
        public System.Windows.Input.ICommand ExportHistoricalFactorsCommand { get; private set; }
        public System.Windows.Input.ICommand ImportHistoricalFactorsCommand { get; private set; }

        /// <summary>
        /// Adds a historicalFactorsLibraries.
        /// </summary>
        ///
        /// <param name="historicalFactorsLibraries"> The historicalFactorsLibraries to add. </param>
        protected void AddToHistoricalFactorsLibraries(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> historicalFactorsLibraries)
        {
            // Flattens every scale's libraries, sorts them newest valuation date first and adds a
            // clone of each. Grid edits therefore leave the project's objects untouched until
            // commit. OrderByDescending is stable, so libraries with the same date keep their
            // dictionary enumeration order.
            var orderedLibraries = new List<HistoricalFactorsLibrary>();

            // Clearing first makes a repeat call replace the list instead of adding duplicates.
            _historicalFactorsLibraries.Clear();

            var libraries = new List<HistoricalFactorsLibrary>();
            foreach(var lib in historicalFactorsLibraries.Values)
            {
                libraries.AddRange(lib.Values);
            }

            orderedLibraries.AddRange(libraries.OrderByDescending(hfl => hfl.ValuationDate));

            foreach(var historicalFactorsLibrary in orderedLibraries.Select(hfl => hfl.Clone()))
            {
                _historicalFactorsLibraries.Add(historicalFactorsLibrary);
            }
        }

        /// <summary>
        /// Pushes pending imports, deletes and grid edits to the project and then sends prior
        /// factors to the engine. Any exception from either step is reported to the user.
        /// </summary>
        public virtual void CommitChanges()
        {
            // If UpdateProjectViewModel throws, SendPriorSdfToXEngine is skipped and only the
            // error message is shown.
            try
            {
                UpdateProjectViewModel();
                ProjectViewModel.SendPriorSdfToXEngine();
            }
            catch(Exception exception)
            {
                DisplayDeletingErrorMessage.Raise(new Notification
                {
                    Content = exception.Message,
                    Title = "Committing Historical Factors Error"
                });
            }
        }

        /// <summary>
        /// Updates the project view model.
        /// </summary>
        protected virtual void UpdateProjectViewModel()
        {
            // Accumulated import rows go to the project first. The field is null here when nothing
            // was imported since the last commit.
            _projectViewModel.ImportHistoricalFactors(_importedHistoricalFactors);

            foreach(var historicalFactorsLibrary in _deletedHistoricalFactorsLibrary)
            {
                ProjectViewModel.DeleteHistoricalFactorsLibrary(historicalFactorsLibrary);
            }
            // Cleared so the same deletes are not applied again on the next commit.
            _deletedHistoricalFactorsLibrary.Clear();

            // The project's dictionary is rebuilt from the grid list, so imported libraries and
            // grid edits such as Display flags become project state.
            ProjectViewModel.HistoricalFactorsLibraryDictionary =
                ProjectViewModel.LoadHistoricalFactorsLibrariesFromList(_historicalFactorsLibraries.ToList());
            // Resetting both staging fields makes the next import clone the updated project
            // dictionary instead of building on old rows.
            _importedHistoricalFactors = null;
            _importedHistoricalFactorsLib = null;
        }

        /// <summary>
        /// Delete current selected historical factors library.
        /// </summary>
        public virtual void Delete()
        {
            try
            {
                // With no view or no selection there is nothing to delete, and no message is
                // shown.
                if (HistoricalFactorsLibraries == null || HistoricalFactorsLibraries.CurrentItem == null)
                {
                    return;
                }
                var hfl = HistoricalFactorsLibraries.CurrentItem as HistoricalFactorsLibrary;
                if (hfl == null)
                {
                    return;
                }
                // The library is only recorded here and stays in the project until CommitChanges.
                // Refresh re-applies the view's sorting and filtering after the removal.
                _deletedHistoricalFactorsLibrary.Add(hfl);
                _historicalFactorsLibraries.Remove(hfl);
                HistoricalFactorsLibraries.Refresh();
            }
            catch (Exception exception)
            {
                DisplayDeletingErrorMessage.Raise(new Notification
                {
                    Content = exception.Message,
                    Title = "Deleting Historical Factor Library Error"
                });
            }
        }

        /// <summary>
        /// Save Historical Factors Libraries.
        /// </summary>
        protected void SaveHistoricalFactorsLibraries()
        {
            // When libraries already exist, saving waits for the user's answer in the callback,
            // and a No answer saves nothing.
            if (ProjectViewModel.HistoricalFactorsLibraryExists())
            {
                var message = String.Format("Historical Selections at {0} already exist. Do you want to overwrite them?", ProjectViewModel.Settings.AsOfDate);
                HistoricalFactorsLibraryOverwriteConfirmation.Raise(new Confirmation
                {
                    Content = message,
                    Title = "Saving Historical Factors"
                }, confirmation =>
                {
                    if (!confirmation.Confirmed) return;
                    SaveLibraries();
                });
            }
            else
            {
                SaveLibraries();
            }

            
        }

        /// <summary>
        /// Save libraries.
        /// </summary>
        protected void SaveLibraries()
        {
            // After the project saves, the list is rebuilt from the project's own dictionary.
            // Staged imports, which live only in the working copy, drop out of the grid.
            ProjectViewModel.SaveExhibitSelectedAndInterpolatedDevelopmentFactors();
            InitializeHistoricalFactorsLibraryList();
            HistoricalFactorsLibrarySavedNotification.Raise(new Notification
            {
                Content = "Factors loaded successfully.",
                Title = "Saving Historical Factors"
            });
        }

        /// <summary>
        /// Initializes the _historicalFactorsLibraries as well as the HistoricalFactorsLibraries collection view
        /// based on the specified view model.
        /// </summary>
        protected void InitializeHistoricalFactorsLibraryList()
        {
            // A new collection instance is used instead of Clear, and its default view is taken
            // again so the setter raises change notification for the new view.
            _historicalFactorsLibraries = new ObservableCollection<HistoricalFactorsLibrary>();
            AddToHistoricalFactorsLibraries(_projectViewModel.HistoricalFactorsLibraryDictionary);
            HistoricalFactorsLibraries = CollectionViewSource.GetDefaultView(_historicalFactorsLibraries);
        }

        protected void ExportHistoricalFactors()
        {
            // The file dialog opens in save mode for CSV. No callback is passed, so Confirmed and
            // the file name in Content must already be filled in when Raise returns.
            var pickFileOptions = new PickFileOptions();
            pickFileOptions.Filter = "CSV Files|*.csv|All Files|*.*";
            pickFileOptions.IsSaving = true;
            var confirmation = new Confirmation();
            confirmation.Content = pickFileOptions;

            FileOpenRequest.Raise(confirmation);

            if(confirmation.Confirmed)
            {
                try
                {
                    string fileName = confirmation.Content as string;
                    _projectViewModel.ExportFactorsWithData(fileName);
                    Global.NotificationMessage("Exported SDFs saved to " + fileName);
                }
                catch(Exception)
                {
                }
            }
        }

        protected void ImportHistoricalFactors()
        {
            // Same file request in open mode; the answer is read synchronously after Raise, as in
            // export.
            var pickFileOptions = new PickFileOptions();
            pickFileOptions.Filter = "CSV Files|*.csv|All Files|*.*";
            pickFileOptions.IsSaving = false;
            var confirmation = new Confirmation();
            confirmation.Content = pickFileOptions;

            FileOpenRequest.Raise(confirmation);

            if (confirmation.Confirmed)
            {
                try
                {
                    string fileName = confirmation.Content as string;
                    var factors = _projectViewModel.ParseHistoricalFactorFile(fileName);
                    // A null parse result means the file could not be read. The failure is shown
                    // through the saved-notification request.
                    if (factors == null)
                    {
                        HistoricalFactorsLibrarySavedNotification.Raise(new Notification
                        {
                            Content = "Can't load historical factors file.",
                            Title = "Import Historical Factors"
                        });
                        return;
                    }
                    // The conflict check returns a nullable bool: null is treated as unreadable,
                    // true asks the user before overwriting, and false continues without asking.
                    var overwriteConflict = _projectViewModel.ImportHistoricalFactors_CheckForConflicts(factors);

                    if(overwriteConflict == null)
                    {
                        HistoricalFactorsLibrarySavedNotification.Raise(new Notification
                        {
                            Content = "Can't load historical factors file.",
                            Title = "Import Historical Factors"
                        });
                        return;
                    }
                    if(overwriteConflict == true)
                    {
                        // Any answer other than Yes leaves every staging field as it was before
                        // this import.
                        var imortResult = MessageBox.Show("This import will overwrite existing historical factors with similar characteristics. Do you want to proceed?",
                            "Import Historical Factors", MessageBoxButton.YesNo);
                        if (imortResult != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }

                    
                    // merge preview factors
                    if(_importedHistoricalFactors == null)
                    {
                        // The first import since commit keeps the parsed dictionary itself. Later
                        // imports merge through MergeFactors, where rows from this file replace
                        // matching rows from earlier files.
                        _importedHistoricalFactors = factors;
                    }
                    else
                    {
                        _importedHistoricalFactors = MergeFactors(_importedHistoricalFactors, factors);
                    }

                    // merge library
                    if(_importedHistoricalFactorsLib == null)
                    {
                        // Cloned only once per commit cycle, so later imports build on the earlier
                        // merged result rather than on the project dictionary.
                        _importedHistoricalFactorsLib = CloneLib(_projectViewModel.HistoricalFactorsLibraryDictionary);
                    }

                    // Libraries are rebuilt from all rows accumulated since the last commit, not
                    // just from this file's rows.
                    var newLib = _projectViewModel.BuildHistoricalFactorLibrary(_importedHistoricalFactors);
                    // For matching scale, date and type keys, the imported entry replaces the
                    // one already in the working copy.
                    _importedHistoricalFactorsLib = MergeLibs(newLib, _importedHistoricalFactorsLib);
                    // A deleted library that this file brings back is no longer deleted; the
                    // others stay out of the working copy.
                    var fileLibs = _projectViewModel.BuildHistoricalFactorLibrary(factors).Values.SelectMany(s => s.Values).ToList();
                    // Example: if X was deleted and this file yields a library with X's name, type
                    // and valuation date, X leaves the pending deletes and reappears. A deleted Y
                    // that the file lacks is removed from the working copy again.
                    _deletedHistoricalFactorsLibrary.RemoveAll(d => fileLibs.Any(l => IsSameLibrary(l, d)));
                    foreach (var deleted in _deletedHistoricalFactorsLibrary)
                    {
                        RemoveFromImportedLib(deleted);
                    }


                    // These are clones, so the Display values copied next change only the grid
                    // items, not the working copy.
                    var libList = GetFlatHistoricalFactorsLibrary(_importedHistoricalFactorsLib);
                    foreach(var lib in libList)
                    {
                        // Matched on name and type only. The old list is newest first, so the flag
                        // comes from the newest old library with that name and type; unmatched
                        // libraries keep their own Display value.
                        var old = _historicalFactorsLibraries.FirstOrDefault(l => l.Name == lib.Name && l.Type == lib.Type);
                        if(old != null)
                        {
                            lib.Display = old.Display;
                        }
                    }
                    // The collection and its view are replaced rather than edited in place, and
                    // the setter tells the binding about the new view.
                    _historicalFactorsLibraries = new ObservableCollection<HistoricalFactorsLibrary>(libList);
                    HistoricalFactorsLibraries = CollectionViewSource.GetDefaultView(_historicalFactorsLibraries);

                    Global.NotificationMessage("Imported SDFs from " + fileName);

                    HistoricalFactorsLibrarySavedNotification.Raise(new Notification
                    {
                        Content = "Factors imported successfully.",
                        Title = "Import Historical Factors"
                    });
                }
                catch(Exception exception)
                {
                    // Any exception from parsing, merging or building libraries ends the import
                    // here. Staging fields already reassigned before the throw keep their new
                    // values.
                    DisplayDeletingErrorMessage.Raise(new Notification
                    {
                        Content = exception.Message,
                        Title = "Import Historical Factor Library Error"
                    });
                }
            }
        }


        // A library is matched by its name, type and valuation date.
        private static bool IsSameLibrary(HistoricalFactorsLibrary a, HistoricalFactorsLibrary b)
        {
            return a.Name == b.Name && a.Type == b.Type && a.ValuationDate == b.ValuationDate;
        }

        private void RemoveFromImportedLib(HistoricalFactorsLibrary hfl)
        {
            foreach (var scaleLibs in _importedHistoricalFactorsLib.Values)
            {
                // Keys are gathered into a list first because removing from a dictionary while
                // enumerating it throws. A scale whose libraries are all removed keeps an empty
                // inner dictionary.
                var keys = scaleLibs.Where(kv => IsSameLibrary(kv.Value, hfl)).Select(kv => kv.Key).ToList();
                foreach (var key in keys)
                {
                    scaleLibs.Remove(key);
                }
            }
        }

        protected IEnumerable<HistoricalFactorsLibrary> GetFlatHistoricalFactorsLibrary(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> hfl)
        {
            // Materialized with ToList, so the clones and their order are fixed when returned.
            return hfl.SelectMany(scale => scale.Value)
                .Select(lib => lib.Value).OrderByDescending(l => l.ValuationDate).Select(l => l.Clone()).ToList();
        }

        private Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>
            MergeLibs(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> lib1,
            Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> lib2)
        {
            // lib1 entries go in first, and UpdateLib never replaces an existing key, so lib1 wins
            // every date and type clash within a scale. Example: lib1 holds (D, T) and lib2 holds
            // (D, T) and (D2, T) for the same scale, giving lib1's (D, T) plus lib2's (D2, T).
            var newLib = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());
            UpdateLib(newLib, lib1);
            UpdateLib(newLib, lib2);

            return newLib;
        }

        private void UpdateLib(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> existingLib,
            Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> newLib)
        {

            foreach(var scaleKv in newLib)
            {
                var scaleKey = scaleKv.Key;
                // A new scale takes the source inner dictionary by reference. Later entries added
                // for that scale therefore go into that same dictionary object.
                if (!existingLib.ContainsKey(scaleKey))
                {
                    var libs = newLib[scaleKey];
                    existingLib.Add(scaleKey, libs);
                }
                else
                {
                    var libs = existingLib[scaleKey];
                    foreach(var lib in newLib[scaleKey].Values)
                    {
                        // The key is rebuilt from the library's own date and type instead of the
                        // source key. Tuple equality compares values, so an equal date and type
                        // count as a clash.
                        var hashKey = Tuple.Create(lib.ValuationDate, lib.Type);
                        if(!libs.ContainsKey(hashKey))
                        {
                            libs.Add(hashKey, lib);
                        }
                    }
                }
            }
        }

        private Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> CloneLib(
            Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> lib)
        {
            // The outer and inner dictionaries and the library values are new, while the keys are
            // shared. It uses the same scale comparer as MergeLibs so scale lookups behave alike.
            var newLib = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());
            foreach (var scaleKv in lib)
            {
                var scaleKey = scaleKv.Key;
                newLib[scaleKey] = new Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>();
                foreach (var lib2 in scaleKv.Value)
                {
                    newLib[scaleKey][lib2.Key] = lib2.Value.Clone();
                }
            }

            return newLib;
        }

        private Dictionary<string, Dictionary<string, List<HistoricalFactor>>> MergeFactors(
            Dictionary<string, Dictionary<string, List<HistoricalFactor>>> factors1,
            Dictionary<string, Dictionary<string, List<HistoricalFactor>>> factors2)
        {
            // Merging factors1 and then factors2 into a fresh dictionary makes factors2's rows win
            // over equal factors1 rows.
            var newFactors = new Dictionary<string, Dictionary<string, List<HistoricalFactor>>>();

            UpdateFactors(newFactors, factors1);
            UpdateFactors(newFactors, factors2);

            return newFactors;
        }

        private void UpdateFactors(
            Dictionary<string, Dictionary<string, List<HistoricalFactor>>> existingFactors,
            Dictionary<string, Dictionary<string, List<HistoricalFactor>>> newFactors)
        {
            // Works through the lists of newFactors: each existing row not found there by
            // HistoricalFactorComparer is added to that list, and the list then replaces the
            // existing one. Example: existing [A, B] and new [B2, C], with B2 matching B, gives
            // [B2, C, A]. The lists of the second argument are changed in place.
            foreach (var sourceName in newFactors.Keys)
            {
                if(!existingFactors.ContainsKey(sourceName))
                {
                    // A missing source starts empty, so the first merge simply takes over the new
                    // lists.
                    existingFactors[sourceName] = new Dictionary<string, List<HistoricalFactor>>();
                }

                var existingSourceFactors = existingFactors[sourceName];
                var newSourceFactors = newFactors[sourceName];

                foreach (var factorUsageName in newSourceFactors.Keys)
                {
                    if(!existingSourceFactors.ContainsKey(factorUsageName))
                    {
                        // A missing usage name gets an empty list, so the loop below adds nothing
                        // and the new list is taken whole.
                        existingSourceFactors[factorUsageName] = new List<HistoricalFactor>();
                    }

                    var existingFactor = existingSourceFactors[factorUsageName];
                    var newFactor = newSourceFactors[factorUsageName];

                    foreach (var factor in existingFactor)
                    {
                        if(newFactor.Contains(factor, HistoricalFactorComparer.Instance))
                        {
                            continue;
                        }
                        newFactor.Add(factor);
                    }

                    existingSourceFactors[factorUsageName] = newFactor;
                }
            }
        }
    }
}
