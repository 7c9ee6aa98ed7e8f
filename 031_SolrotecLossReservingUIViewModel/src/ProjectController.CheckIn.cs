/*
 * Saves the open project to the selected workspace's database, checks it in, and can undo a
 * check-out by deleting the interim project. Saving runs in phases. First come token and state
 * checks, then an optional merge of the local UDO table library with the server copy. Next are
 * user confirmations for the library and for the project, then an upload that retries on version
 * conflicts, and last the interim project is deleted and the local project closed. Each phase
 * reports through its own task, and most failures are reported or notified and end in a false
 * return. Automation runs skip the spinner and keep the project open after check-in.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using ZentaBex.DesktopIntegration.Dtos;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Microsoft.Win32;
using Newtonsoft.Json;
using Belnevan.Client.Common;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Syncfusion.PivotAnalysis.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectController : INotifyPropertyChanged, IDrillDownDataProvider
    {
        /// <summary>
        /// Returns true only when the project was checked in and its interim project was deleted; a
        /// check-in followed by a failed delete still returns false.
        /// </summary>
        public async Task<bool> SaveAndCheckInProjectToDatabase()
        {
            if (await IsTokenExpired()) return false;

            var projectViewModel = this.ProjectVM;
            if (projectViewModel == null) { return false; }

            if (this.SelectedWorkspace == null) { return false; }

            var hasWorkspaceLCUpdated = false;
            var interimProjectDeleteFailed = false;
            var workspaceId = this.SelectedWorkspace.WorkspaceId;
            WorkspaceUdoDefinitionsDto udoDefinitions = null;
            WorkspaceUdoDefinitionsDto existingUdoDefinitions = null;
            // This first value comes from local state only; it is recomputed after the merge from
            // the merged definition text.
            var tableLibraryHasChanges = this.TableLibraryDefinitionHasChanges(projectViewModel);

            // Batch runs may not change the UDO library, so this is rejected before any server
            // call is made.
            if (tableLibraryHasChanges && this.IsRunningBatch)
            {
                this.UpdateCommands();
                this.ProjectCannotBeSavedNotificationRequest.Raise(new Notification { Content = "Failed - Should not update UDO Library.", Title = "Error" });

                return false;
            }

            // Filled by MergeTableLibraries, then read by ListChangedTables to build the comment
            // shown in the library confirmation.
            var catalogUpdates = new List<CatalogUpdate>();

            var saveTask = this.CreateNewTask();
            try
            {
                saveTask.AsyncStart();
                saveTask.Status = "Saving and checking in project in database...";

                if (tableLibraryHasChanges)
                {
                    saveTask.Status = "Saving UDO library in database....";
                    // The server copy is kept as well as the merge result because the downgrade
                    // path later passes it to DowngradeTableLibrary.
                    existingUdoDefinitions = await Task.Run(async () => await this.GetServerTableLibrary(workspaceId));
                    udoDefinitions = this.MergeTableLibraries(workspaceId, existingUdoDefinitions, catalogUpdates);
                }

                saveTask.Execute(false);
                saveTask.Close();
            }
            catch (TemplateMergeException exception)
            {
                // A merge conflict is not reported as a generic error; the conflicting tables are
                // shown to the user instead.
                saveTask.Close("Failed to save UDO library in database");
                this.UpdateCommands();
                await this.ShowEnterpriseTableConflicts(exception.Errors);

                return false;
            }
            catch (UnauthorizedAccessException exception)
            {
                this.ReportEnterpriseProjectSaveError(saveTask, "You are not authorized to access this functionality.", exception);
                this.UpdateCommands();

                return false;
            }
            catch (Exception exception)
            {
                this.ReportEnterpriseProjectSaveError(saveTask, "Failed to save and check in project in database", exception);

                return false;
            }

            // After the merge, the library counts as changed only if the merge produced non-blank
            // definition text. For example, a null merge result or whitespace-only text skips both
            // the library confirmation and the upload.
            tableLibraryHasChanges =
                    !string.IsNullOrWhiteSpace(udoDefinitions?.UdoDefinition);

            // The batch guard is repeated because the merged result decides whether there are
            // changes.
            if (tableLibraryHasChanges && this.IsRunningBatch)
            {
                this.ReportEnterpriseProjectSaveError(saveTask, "Failed - Should not update UDO Library.", new Exception("Failed - Should not update UDO Library."));

                return false;
            }

            // When true, the merged library is not uploaded; DowngradeTableLibrary is called with
            // the server copy instead.
            var downgradeTableLibraryDefinition = false;
            if (tableLibraryHasChanges)
            {
                var tableLibraryPermission = this.HasTableLibraryPermission(this.SelectedWorkspace);
                // The permission and lock state are handed to the confirmation object, which
                // decides whether the library can be updated.
                var result = await this.IsTableLibraryLocked();

                var updateUdoLibrary = new TableLibraryUpdateConfirmation
                {
                    Comment = this.ListChangedTables(this.ProjectVM, catalogUpdates),
                    CanEdit = tableLibraryPermission,
                    TableLibraryIsLocked = result
                };

                var updateTableLibraryConfirmation = new Confirmation() { Title = "Confirm UDO Library Update", Content = updateUdoLibrary };

                this.ContinueSavingUdoLibraryConfirmationRequest.Raise(updateTableLibraryConfirmation);

                // If the library cannot be updated, confirming continues the save with a downgrade
                // and cancelling aborts it. If it can be updated, confirming uploads the merged
                // library with the user's comment, and cancelling still saves the project but
                // downgrades the library.
                if (updateUdoLibrary.CannotUpdateUdoLibrary)
                {
                    if (updateTableLibraryConfirmation.Confirmed)
                    {
                        downgradeTableLibraryDefinition = true;
                    }
                    else
                    {
                        this.UpdateCommands();
                        return false;
                    }
                }
                else
                {
                    if (updateTableLibraryConfirmation.Confirmed)
                    {
                        udoDefinitions.Comment = updateUdoLibrary.Comment;
                    }
                    else
                    {
                        downgradeTableLibraryDefinition = true;
                    }
                }
            }

            var comment = string.Empty;
            var projectName = this.ProjectVM.Settings.ProjectName;

            // For automation the project name must be unique; when it is not, the exception leaves
            // the method instead of returning false.
            if (ObjectManager.isFromAutomation)
            {
                var automationTask = this.CreateNewTask();
                try
                {
                    automationTask.AsyncStart();
                    if (!await IsProjectNameUnique(projectName))
                    {
                        throw new Exception("Project is not unique");
                    }

                }
                catch (Exception)
                {
                    throw;
                }
                automationTask.Close();
                automationTask = null;
            }
            // The dialog can edit both the comment and the project name, and both are read back
            // once it is confirmed.
            var confirmDto = new ProjectUpdateConfirmation(this) { Comment = comment, ProjectName = projectName };
            var confirmation = new Confirmation() { Title = "Confirm Save Project", Content = confirmDto };
            this.ContinueSavingProjectConfirmationRequest.Raise(confirmation);
            if (!confirmation.Confirmed)
            {
                saveTask.Status = "Project not saved in database";
                this.UpdateCommands();

                return false;
            }
            comment = confirmDto.Comment;
            this.ProjectVM.Settings.ProjectName = confirmDto.ProjectName;
            // Navigation definitions are serialized into the project before upload so they are
            // part of the checked-in data.
            this.SaveNavigationDefinitionsAsString(projectViewModel);


            // The spinner handle is disposed in the finally block, so it stops on every exit,
            // including early returns. It is null for automation, which the null-conditional
            // dispose allows.
            IDisposable workspaceLock;
            if (!ObjectManager.isFromAutomation)
            {
                workspaceLock = await this.DialogService.StartSpinning();
            }
            else
            {
                workspaceLock = null;
            }
            try
            {
                var uploadTask = this.TaskManager.CreateNewTask(false);
                try
                {
                    uploadTask.AsyncStart();
                    // The library is written before the project, so the upload can set
                    // TableLibraryVersion on the project first.
                    if (tableLibraryHasChanges)
                    {
                        if (downgradeTableLibraryDefinition)
                        {
                            this.DowngradeTableLibrary(existingUdoDefinitions);
                        }
                        else
                        {
                            var result = await this.UpdateServerTableLibrary(udoDefinitions);
                            projectViewModel.TableLibraryVersion = result;
                            uploadTask.Status = "UDO library saved in database";
                        }
                    }
                    var saved = false;
                    // Repeats the save until it succeeds. On a VersionConflictException the local
                    // table library is refreshed from the workspace and the save is retried, with
                    // no retry limit. Any other exception goes to the catch blocks below.
                    while (!saved)
                    {
                        try
                        {
                            hasWorkspaceLCUpdated = await ZentaBexFacade.SaveAndCheckInProject(workspaceId, projectViewModel, comment);
                            saved = true;
                        }
                        catch (VersionConflictException)
                        {
                            await this.UpdateLocalTableLibrary(workspaceId);
                        }
                    }
                    uploadTask.Execute(false);
                    // A call that completes but reports false is turned into an exception so it
                    // takes the same reporting path as a thrown error.
                    if (!hasWorkspaceLCUpdated)
                    {
                        throw new Exception("Failed to save and check in project in database");
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    this.ReportEnterpriseProjectSaveError(uploadTask, exception.Message, exception);

                    return false;
                }
                catch (Exception exception)
                {
                    this.ReportEnterpriseProjectSaveError(uploadTask, "Failed to save project in database", exception);

                    return false;
                }
                uploadTask.Close();

                // The project is already checked in at this point, so a failure in this phase does
                // not roll that back.
                var deleteInterimTask = this.TaskManager.CreateNewTask(false);
                try
                {
                    // ExecuteAsync yields the lambda's result, which is DeleteInterimProject's
                    // return value, so a false delete result also marks the phase as failed.
                    interimProjectDeleteFailed = !await deleteInterimTask.ExecuteAsync(async () =>
                    {
                        deleteInterimTask.AsyncStart();
                        deleteInterimTask.Status = "Deleting interim project...";
                        var deleted = await Task.Run(async () => await this.ZentaBexFacade.DeleteInterimProject(projectViewModel.Descriptor));
                        deleteInterimTask.Status = "Interim project deleted";
                        // The checked-out user and timestamp are cleared only once the delete call
                        // has returned, whatever its result.
                        projectViewModel.CheckedOutUser = string.Empty;
                        projectViewModel.CheckedOutTimestamp = string.Empty;
                        deleteInterimTask.Status = "Project saved and checked in database";

                        return deleted;
                    }, false);
                }
                catch (Exception exception)
                {
                    // Set when the delete threw or returned false.
                    // It triggers the notification below and a false return even though the
                    // project was checked in.
                    interimProjectDeleteFailed = true;
                    deleteInterimTask.Status = "Project saved and checked in database but failed to delete interim project";
                    Belnevan.Client.Common.ErrorHandler.Log("Project saved and checked in database but failed to delete interim project", exception, "SaveAndCheckInProjectToDatabase");
                }
                deleteInterimTask.Close();

                // The user is told that the check-in succeeded but the interim file remains; the
                // project stays open in this case.
                if (interimProjectDeleteFailed)
                {
                    this.DeleteInterimProjectFailedNotificationRequest.Raise(new Notification { Content = "Project saved and checked in database but the interim project file was not deleted.", Title = "Error" });
                    this.UpdateCommands();

                    return false;
                }
                // Interactive runs close the project and clear ProjectVM after a full success;
                // automation keeps the project loaded.
                if (!ObjectManager.isFromAutomation)
                {
                    this.ProjectVM.CloseProject();
                    this.ProjectVM = null;
                    this.UpdateCommands();
                }

                return true;
            }
            finally
            {
                workspaceLock?.Dispose();
            }
        }

        /// <summary>
        /// Deletes the interim project of the open project. It returns true on success or when the
        /// server reports the resource missing, and false on other errors.
        /// </summary>
        internal async Task<bool> UndoProjectCheckOut()
        {
            // The only case rejected up front is an open project with no selected workspace.
            if (this.ProjectVM != null && SelectedWorkspace == null)
            {
                return false;
            }

            var undoTask = this.CreateNewTask();
            undoTask.AsyncStart();
            undoTask.Status = "Undoing project check out...";
            try
            {
                var projectViewModel = this.ProjectVM;
                var workspaceId = this.SelectedWorkspace.WorkspaceId;
                // The delete result is not checked; only an exception counts as a failure here.
                var hasWorkspaceLCUpdated = await Task.Run(() => this.ZentaBexFacade.DeleteInterimProject(projectViewModel.Descriptor));
            }
            catch (Exception exception)
            {
                ReportEnterpriseProjectSaveError(undoTask, "Failed to undo project check out", exception);

                // if project is not found,
                if (exception is ResourceNotFoundException)
                {
                    // The error has already been reported above, but a missing resource still
                    // yields true.
                    return true;
                }

                return false;
            }
            undoTask.Close();
            return true;
        }
    }
}
