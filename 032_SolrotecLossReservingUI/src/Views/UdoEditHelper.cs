/*
 * Opens modal dialogs that edit or copy user-defined object definitions for the current project.
 * OpenEditor first refuses when no definition manager can be reached. It then sends method and
 * function-method definitions to OpenMethodEditor, and for other types builds a
 * UserInputDefinitionVM from the table definition and shows an edit or a copy dialog. Method
 * definitions get a MethodDefinitionVM wired to the project controller's handlers, then either
 * ShowMethodEditor or a fixed-height copy dialog. Each dialog is owned by the constructor's window
 * and sized from the primary screen.
 */
using System.Windows;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel;
using MessageBox = Belnevan.Client.Common.MessageBox;

namespace Solrotec.LossReserving.UI.Views
{
    public class UdoEditHelper
    {
        /// <summary>
        /// Set as Owner on every dialog shown here, so each dialog stays modal over this window.
        /// </summary>
        private Window _owner;

        public UdoEditHelper(Window owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Resolved through the service locator on each access, so it is null while no controller
        /// or project view model is available, which also makes DefinitionManager null.
        /// </summary>
        private ProjectViewModel ProjectViewModel => ServiceLocator.Current.GetInstance<ProjectController>()?.ProjectVM;
        private IObjectDefinitionManager DefinitionManager => ProjectViewModel?.ObjectDefinitionManager;

        /// <summary>
        /// Opens in Edit mode with the reference's RPID as the id and discards the dialog result.
        /// </summary>
        public void Edit(CatalogItemReference cr)
        {
            OpenEditor(cr.RPID, cr.ObjectType);
        }

        /// <summary>
        /// Returns the dialog result, or false when no manager is available or loading fails; any
        /// editMode other than Edit takes the copy branch.
        /// </summary>
        public bool? OpenEditor(int id, DataObjectType objType, UdoEditMode editMode = UdoEditMode.Edit)
        {
            if (DefinitionManager == null)
            {
                MessageBox.Show("Segment is not selected", "");
                return false;
            }
            if (objType == DataObjectType.MethodDefinition || objType == DataObjectType.FunctionMethodDefinition)
            {
                return OpenMethodEditor(id, objType, editMode);
            }

            ExhibitType exhType = default(ExhibitType);
            bool containsXmlCoord = false;
            // Without a table definition, the defaults stay in place: not resizable and the
            // default exhibit type.
            var def = DefinitionManager.GetTableDefinition(id);
            if (def != null)
            {
                containsXmlCoord = def.IsResizable;
                exhType = def.ExhibitType;
            }
            // Any object type other than ExhibitDefinition is titled as "Input".
            string type = objType == DataObjectType.ExhibitDefinition ? "Exhibit" : "Input";
            var vm = new UserInputDefinitionVM(DefinitionManager, objType, containsXmlCoord, exhType);

            // The definition must load before either dialog is shown; on false the user is told
            // only arrays can be edited.
            var res = vm.LoadExisting(id, objType);
            if (!res)
            {
                MessageBox.Show("Only arrays are supported for editing", "Arius");
                return false;
            }

            bool? result = null;

            if (editMode == UdoEditMode.Edit)
            {
                var editor = new ObjectDefinitionEditor();
                double extra = 0;
                // User inputs get a 33 pixel taller dialog, e.g. a 1080 pixel screen gives 1080 *
                // 0.56 + 33 = 637.8.
                if (objType == DataObjectType.UserInput)
                    extra += 33;
                var dialog = new AriusDialog(false)
                {
                    SizeToContent = SizeToContent.Manual,
                    Title = "Edit " + type,
                    Content = editor,
                    DataContext = vm,
                    Width = SystemParameters.PrimaryScreenWidth * 0.5,
                    Height = SystemParameters.PrimaryScreenHeight * 0.56 + extra,
                    Owner = _owner
                };
                result = dialog.ShowDialog();
            }
            else
            {
                // Replication state is prepared on the view model before the copy dialog binds to
                // it.
                vm.SetupReplication(id);
                var replicationEditor = new ObjectDefinitionReplicationEditor();
                var replicationDlg = new AriusDialog(true)
                {
                    SizeToContent = SizeToContent.Manual,
                    Title = $"Copy {type}",
                    Content = replicationEditor,
                    DataContext = vm,
                    Width = SystemParameters.PrimaryScreenWidth / 2,
                    Height = 210,
                    Owner = _owner
                };
                // Minimum size equals the initial size, so the copy dialog can grow but not shrink
                // below half the screen width by 210.
                replicationDlg.MinHeight = replicationDlg.Height;
                replicationDlg.MinWidth = replicationDlg.Width;
                result = replicationDlg.ShowDialog();
            }
            return result;
        }

        private bool? OpenMethodEditor(int id, DataObjectType objectType, UdoEditMode editMode = UdoEditMode.Edit)
        {
            // The Replicate flag is passed into the view model at construction; in Edit mode it is
            // false.
            MethodDefinitionVM vm = new MethodDefinitionVM(DefinitionManager, objectType,
                DefinitionManager.GetMethodDefinition(id),
                editMode == UdoEditMode.Replicate);
            // Both handlers are static members of ProjectController, so errors and committed
            // changes go to the shell rather than to this helper.
            vm.ErrorOccurred += ProjectController.ShowMessageBox;
            vm.ChangesCommitted += ProjectController.NotifyShellNavigationChanged;
            if (editMode == UdoEditMode.Edit)
            {
                // ObjectId is assigned only for editing; the copy path relies on SetupReplication
                // instead.
                vm.ObjectId = id;
                return ShowMethodEditor(vm, ShowMethodEditorMode.Edit);
            }
            else
            {
                vm.SetupReplication();
                var replicationEditor = new MethodDefinitionReplicationEditor();
                var replicationDlg = new AriusDialog(true)
                {
                    SizeToContent = SizeToContent.Manual,
                    Title = $"Copy {objectType}",
                    Content = replicationEditor,
                    DataContext = vm,
                    Width = SystemParameters.PrimaryScreenWidth / 2,
                    Height = 210
                    ,
                    Owner = _owner
                };
                replicationDlg.MinWidth = replicationDlg.Width;
                replicationDlg.MinHeight = replicationDlg.Height;
                var result = replicationDlg.ShowDialog();
                // Clearing DataContext after the dialog closes detaches its bindings from the view
                // model.
                replicationDlg.DataContext = null;
                return result;
            }
        }


        /// <summary>
        /// Chooses only the title prefix in ShowMethodEditor: "Edit" or "New".
        /// </summary>
        private enum ShowMethodEditorMode
        {
            New,
            Edit
        }

        private bool? ShowMethodEditor(MethodDefinitionVM methodDefinitionVm, ShowMethodEditorMode mode)
        {
            double extra = 0;
            if (methodDefinitionVm.CurrentObjectType == DataObjectType.FunctionMethodDefinition)
            {
                // Function methods get a 22 pixel shorter dialog, e.g. on a 1080 pixel screen 1080
                // * 0.78 - 22 = 820.4.
                extra -= 22;
            }

            var editor = new MethodDefinitionEditor();
            string modeString = mode == ShowMethodEditorMode.Edit ? "Edit {0}" : "New {0}";
            var methodDlg = new AriusDialog(false)
            {
                SizeToContent = SizeToContent.Manual,
                Title = string.Format(modeString, methodDefinitionVm.CurrentObjectType),
                Content = editor,
                DataContext = methodDefinitionVm,
                Width = SystemParameters.PrimaryScreenWidth * 0.5,
                Height = SystemParameters.PrimaryScreenHeight * 0.78 + extra
                ,
                Owner = _owner
            };
            // The name box takes 75% of the dialog width, e.g. 960 * 0.75 = 720 on a 1920 pixel
            // screen, and the next two boxes copy it so all three line up.
            editor.NameTb.Width = methodDlg.Width * .75;
            editor.ShortNameTb.Width = editor.NameTb.Width;
            editor.IdTb.Width = editor.ShortNameTb.Width;
            var result = methodDlg.ShowDialog();
            methodDlg.DataContext = null;
            return result;
        }
    }
}
