/*
 * Manages a working list of external factors libraries for the current project. The constructor
 * copies the project's libraries into a private observable collection, and the UI binds to a
 * collection view over it, whose current item is the selection. Imports run on a task: its Running
 * handler does the work, its Completed handler reports errors through an interaction request, and
 * both share a captured error flag and message. Re-importing a file merges the result by library
 * name into the existing libraries. Deleting a library also removes its sets from every project
 * segment, and nothing reaches the project until CommitChanges writes the working list back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class ExternalFactorsManagerVM : BindableBase
    {
        #region Constructor

        public ExternalFactorsManagerVM()
        {
            // The collection must exist before AddToExternalFactorsLibrary fills it from the
            // project and before the default view is taken over it.
            _externalFactorsLibraries = new ObservableCollection<ExternalFactorsLibrary>();
            ExternalFactorsImporter = new ExternalFactorsImporter();
            ProjectViewModel = ObjectManager.Instance.ProjectModel;
            AddToExternalFactorsLibrary(ProjectViewModel.ExternalFactorsLibraries);
            // The view wraps the private collection, so its current item follows the UI selection
            // and Refresh redraws it after edits.
            ExternalFactorsLibraries = CollectionViewSource.GetDefaultView(_externalFactorsLibraries);

            //Message interactions
            DisplayImportingDataErrorMessage = new InteractionRequest<Notification>();
            // Errors and warnings are plain notifications; the question request returns a
            // Confirmation whose Confirmed flag the caller reads.
            DisplayImportingDataWarningMessage = new InteractionRequest<Notification>();
            DisplayImportingDataQuestionMessage = new InteractionRequest<Confirmation>();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Parses a source file into libraries; both import paths call it with an empty first
        /// argument and the current libraries.
        /// </summary>
        public IExternalFactorsImporter ExternalFactorsImporter { get; private set; }

        public ProjectViewModel ProjectViewModel { get; private set; }

        /// <summary>
        /// Bound view over the private collection; it is the only source of the current selection.
        /// </summary>
        public ICollectionView ExternalFactorsLibraries { get; private set; }

        /// <summary>
        /// Null when there is no view, no current item, or the current item is not an
        /// ExternalFactorsLibrary.
        /// </summary>
        public ExternalFactorsLibrary ExternalFactorsLibrary 
        {
            get
            {
                if(ExternalFactorsLibraries == null) return null;
                if(ExternalFactorsLibraries.CurrentItem == null) return null;
                return ExternalFactorsLibraries.CurrentItem as ExternalFactorsLibrary;
            }
        }

        #endregion Properties

        #region Popup Interaction Request

        public InteractionRequest<Notification> DisplayImportingDataErrorMessage { get; private set; }

        public InteractionRequest<Notification> DisplayImportingDataWarningMessage { get; private set; }

        public InteractionRequest<Confirmation> DisplayImportingDataQuestionMessage { get; private set; }

        #endregion Popup Interaction Request

        #region Public Methods

        /// <summary>
        /// Imports a new file as a new set of libraries; a file already loaded is refused with an
        /// error, not merged.
        /// </summary>
        public virtual void ImportFromFile(string user, string sourceFileName, string comments)
        {
            // Captured by both handlers: Running sets them and Completed reads them to decide
            // whether to show an error.
            bool hasError = false;
            var errorMessage = string.Empty;
            ITask task = CreateNewTask();
            task.Running += delegate (object a, EventArgs b)
            {
                task.AsyncStart();
                task.Status = "Importing from file....";
                // The duplicate check compares SourceFile with ==, so it is exact and
                // case-sensitive: "a.csv" does not block "A.CSV".
                if (_externalFactorsLibraries.Where(efl => efl.SourceFile == sourceFileName).FirstOrDefault() == null)
                {
                    try
                    {
                        List<ExternalFactorsLibrary> impExternalFactorsLibraries = ExternalFactorsImporter.ImportExternalFactorsLibrary("", sourceFileName, comments, _externalFactorsLibraries.ToList());
                        AddToExternalFactorsLibrary(impExternalFactorsLibraries);
                    }
                    catch (Exception e)
                    {
                        hasError = true;
                        // Exceptions from parsing or adding are turned into the message shown when
                        // the task completes, not rethrown.
                        errorMessage = e.Message;
                    }
                }
                else
                {
                    hasError = true;
                    errorMessage = "Source file already exists. Please delete prior to reimporting.";
                }
            };
            // Stops the asynchronous part before any error popup is raised, then closes the task
            // whether or not there was an error.
            task.Completed += (object a, EventArgs b) =>
            {
                task.AsyncStop();
                if (hasError)
                {
                    DisplayImportingDataErrorMessage.Raise(new Notification { Content = errorMessage, Title = "Importing from File Error" }, n => { });
                }
                task.Close();
            };
            task.Execute(false);
        }

        /// <summary>
        /// Re-imports a file over the libraries loaded from currentSourceFileName after the user
        /// confirms, merging by library name.
        /// </summary>
        public virtual void ImportFromFileToEdit(string currentSourceFileName, string user, string newSourceFileName, string comments, ExternalFactorsLibrary selectedExternalFactorsLibrary)
        {
            var cont = true;
            DisplayImportingDataQuestionMessage.Raise(new Confirmation
            {
                Content = @"The current External Factors library originally loaded with this CSV/XLS file will be " +
                            "replaced by the current factors in that file, including any changes, insertions, " +
                            "or *deletions.  *Items deleted from the CSV/XLS file that are currently displayed " +
                            "in Arius will be removed from Arius as a result of this refresh.  Do you want to continue?",
                Title = "Importing from File"
            }, c =>
            {
                if (!c.Confirmed)
                {
                    cont = false;
                }
            });

            // cont is read right after Raise, so the import is skipped only if the confirmation
            // callback has already cleared it by then.
            if (!cont) return;

            bool hasError = false;
            var errorMessage = string.Empty;
            ITask task = CreateNewTask();
            task.Running += delegate (object a, EventArgs b)
            {
                task.AsyncStart();
                task.Status = "Importing from file to edit....";
                var found = _externalFactorsLibraries.Where(efl => efl.SourceFile == newSourceFileName);
                if (found == null)
                {
                    hasError = true;
                    errorMessage = "Source file does not exist. Please use New to import External Factors Library.";
                }
                else if (found.Count() == 0 || currentSourceFileName.Equals(newSourceFileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    try
                    {
                        List<ExternalFactorsLibrary> impExternalFactorsLibraries = ExternalFactorsImporter.ImportExternalFactorsLibrary("", newSourceFileName, comments, _externalFactorsLibraries.ToList());
                        UpdateExternalFactorsLibrary(currentSourceFileName, impExternalFactorsLibraries, selectedExternalFactorsLibrary);
                        // Refresh is needed because merged libraries are changed in place, which
                        // the collection itself does not report.
                        ExternalFactorsLibraries.Refresh();
                    }
                    catch (Exception e)
                    {
                        hasError = true;
                        errorMessage = e.Message;
                    }
                }
                else
                {
                    hasError = true;
                    errorMessage = "Source file already exists. Please delete prior to reimporting.";
                }
            };
            task.Completed += (object a, EventArgs b) =>
            {
                task.AsyncStop();
                if (hasError)
                {
                    DisplayImportingDataErrorMessage.Raise(new Notification { Content = errorMessage, Title = "Importing from File Error" }, n => { });
                }
                task.Close();
            };
            task.Execute(false);
        }

        /// <summary>
        /// Removes the selected library, then removes from each segment every external factors set
        /// that points to that library's Id.
        /// </summary>
        public virtual void Delete()
        {
            try
            {
                if (ExternalFactorsLibraries != null && ExternalFactorsLibraries.CurrentItem != null)
                {
                    var efl = ExternalFactorsLibraries.CurrentItem as ExternalFactorsLibrary;
                    _externalFactorsLibraries.Remove(efl);
                    ExternalFactorsLibraries.Refresh();
                    foreach (Segment segment in ProjectViewModel.Segments)
                    {
                        // Clear and Add refill the segment's existing collection instead of
                        // replacing it with a new one.
                        List<ExternalFactorsSet> nl = segment.ExternalFactorsSets.Where(efs => efs.ExternalFactorsLibrary.Id != efl.Id).ToList();
                        segment.ExternalFactorsSets.Clear();
                        foreach (var item in nl)
                        {
                            segment.ExternalFactorsSets.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayImportingDataErrorMessage.Raise(new Notification { Content = e.Message, Title = "Deleting Development Factor Library Error" }, n => { });
            }
        }

        /// <summary>
        /// Same removal as the parameterless Delete, but for each library in the list; an exception
        /// stops the loop and leaves earlier removals in place.
        /// </summary>
        public virtual void Delete(IList<ExternalFactorsLibrary> eflList)
        {
            try
            {
                foreach (var efl in eflList)
                {
                    _externalFactorsLibraries.Remove(efl);
                    ExternalFactorsLibraries.Refresh();
                    foreach (Segment segment in ProjectViewModel.Segments)
                    {
                        List<ExternalFactorsSet> nl = segment.ExternalFactorsSets.Where(efs => efs.ExternalFactorsLibrary.Id != efl.Id).ToList();
                        segment.ExternalFactorsSets.Clear();
                        foreach (var item in nl)
                        {
                            segment.ExternalFactorsSets.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayImportingDataErrorMessage.Raise(new Notification { Content = e.Message, Title = "Deleting Development Factor Library Error" }, n => { });
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Appends each library in order without checking for duplicates.
        /// </summary>
        protected virtual void AddToExternalFactorsLibrary(List<ExternalFactorsLibrary> externalFactorsLibraries)
        {
            foreach (ExternalFactorsLibrary efl in externalFactorsLibraries)
            {
                _externalFactorsLibraries.Add(efl);
            }
        }

        /// <summary>
        /// Clears only the library's own sets; segments that reference them are not changed.
        /// </summary>
        protected virtual void RemoveCurrentExternalFactorsFromLibrary(ExternalFactorsLibrary currentLibrary)
        {
            currentLibrary.ExternalFactorsSets.Clear();
        }

        /// <summary>
        /// Starts with every library from the current file as a deletion candidate, and removes
        /// from that list each one matched by name. Example: the file held A and B and now holds A
        /// and C, so A is updated in place, C is added, and B is deleted along with its segment
        /// sets.
        /// </summary>
        protected virtual void UpdateExternalFactorsLibrary(string currentSourceFileName, IList<ExternalFactorsLibrary> externalFactorsLibraries, ExternalFactorsLibrary selectedExternalFactorsLibrary)
        {
            List<ExternalFactorsLibrary> deleteList = new List<ExternalFactorsLibrary>(_externalFactorsLibraries.Where(efl => efl.SourceFile == currentSourceFileName));
            foreach (ExternalFactorsLibrary efl in externalFactorsLibraries)
            {
                // SingleOrDefault throws if two libraries from the same file share a name; the
                // import's catch turns that into the error message.
                var found = _externalFactorsLibraries.Where(efl1 => efl1.SourceFile == currentSourceFileName && efl1.Name == efl.Name).SingleOrDefault();
                if (found != null)
                {
                    // The imported library takes the existing Id before mapping its sets to
                    // segments, so segment sets keep pointing at the same library.
                    efl.Id = found.Id;
                    var mapper = new ExternalFactorsSetsToSegmentMapperVM(efl);
                    mapper.Commit();
                    found.SourceFile = efl.SourceFile;
                    found.Comments = efl.Comments;
                    found.ExternalFactorsSets.Clear();
                    found.ExternalFactorsSets.AddRange(efl.ExternalFactorsSets);
                    deleteList.Remove(found);
                }
                else
                {
                    var eflList = new List<ExternalFactorsLibrary>();
                    eflList.Add(efl);
                    AddToExternalFactorsLibrary(eflList);
                }
            }
            Delete(deleteList);
        }

        protected virtual ITask CreateNewTask()
        {
            ITask task = TaskManager.CreateNewTask();
            // Under automation no wait dialog is attached; otherwise one is created when the task
            // starts and disposed when it completes.
            if(!ObjectManager.isFromAutomation) task.SetAsync<IDisposable>
            (
                () => ServiceLocator.Current.GetInstance<IDialogService>().ThreadedWaitDialog(), //create a thread safe wait dialog
                (d) => d.Dispose(), //upon Completed, dispose of the wait dialog
                false
            );
            return task;
        }

        protected virtual Belnevan.Client.Common.ITaskManager TaskManager
        {
            get { return Global.TaskManager; }
        }

        /// <summary>
        /// Copies the working collection into a new list on the project; later edits here reach the
        /// project only by calling this again.
        /// </summary>
        public virtual void CommitChanges()
        {
            try
            {
                ProjectViewModel.ExternalFactorsLibraries = _externalFactorsLibraries.ToList();
            }
            catch (Exception e)
            {
                DisplayImportingDataErrorMessage.Raise(new Notification { Content = e.Message, Title = "Saving Development Factor Library Error" }, n => { });
            }

        }

        #endregion Protected Methods

        #region Private Members

        /// <summary>
        /// Working copy of the project's libraries, shared by every import, merge and delete in
        /// this class and exposed only through the view.
        /// </summary>
        private ObservableCollection<ExternalFactorsLibrary> _externalFactorsLibraries;

        #endregion Private Members
    }
}
