using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Helpers;
using Belnevan.Client.Common;
using Prism.Events;
using Prism.Mef.Modularity;
using Prism.Modularity;
using Syncfusion.Windows.Chart;
using Syncfusion.Windows.Controls.Grid;
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// Module intialization
    /// </summary>
    [ModuleExport("Solrotec.LossReserving.UI.Module", typeof(Module))]
    public class Module : IModule
    {
        private IEventAggregator _eventAggregator;
        [ImportingConstructor]
        public Module(IEventAggregator eventAggregator)
        {
            _modelSelectionWindow = null;
            _eventAggregator = eventAggregator;
            // Both subscriptions are made in the constructor, before Initialize, so the open/close
            // events are handled as soon as MEF creates the module.
            _eventAggregator.GetEvent<Common.Events.OpenModelSelectionsEvent>().Subscribe(OpenModelSelectionsView);
            _eventAggregator.GetEvent<Common.Events.ModelSelectionsWindowClosedEvent>().Subscribe(ModelSelectionsWindowClosed);
        }

        /// <summary>
        /// Novus Views
        /// </summary>
        public void Initialize()
        {
            // If the ShowDialog command is used, support these types.
            NovusCommands.ShowDialog.QueryTargets += (object sender, QueryEventArgs<object> e) =>
            {
                e.Results.Add(typeof(Views.Dialogs.ProjectSettings));
                e.Results.Add(typeof(Views.ProjectSettings));
            };

            NovusCommands.ShowDialog.QueryHandlers += ShowDialog_QueryHandlers;
            NovusCommands.Exit.QueryHandlers += Exit_QueryHandlers;

            DisposeHelper.RegisterExemption<ChartArea>();
            DisposeHelper.RegisterExemption<GridDataControl>();
        }

        private void Exit_QueryHandlers(object sender, QueryEventArgs<object> e)
        {
            // Shutdown only happens when the controller agrees; if CanShutdown returns false the
            // exit request is dropped with no further action.
            e.Results.Add(new DelegateHandlerForTarget<ViewModel.ProjectController>(async controller =>
            {
                if (await controller.CanShutdown())
                {
                    Application.Current.Shutdown();
                }
            }));
        }

        /// <summary>
        /// Specifically handled commands and thier destinations.
        /// </summary>
        void ShowDialog_QueryHandlers(object sender, QueryEventArgs<object> e)
        {
            e.Results.Add(new DelegateHandlerForTarget<Type>((type, info) =>
            {
                // The request is handled only when a ProjectSettings view model parameter is
                // present; otherwise IsHandled stays false so other handlers may take it.
                if (type == typeof(Views.Dialogs.ProjectSettings) || type == typeof(Views.ProjectSettings))
                {
                    // Project Settings
                    if (info.TryGetParameter<ViewModel.ProjectSettings>(out var settingsHolder))
                    {
                        // Shown here rather than re-sent, so the dialog edits the settings it was given.
                        var window = FactoryBuilder.Generate<Func<Window>>(type)();
                        window.DataContext = settingsHolder;
                        window.Owner = Application.Current.MainWindow;
                        window.ShowDialog();
                        info.IsHandled = true;
                    }
                }
            }));
        }


        /// <summary>
        /// The window should not be parented, so we don't have to worry about whether or not it can be opened while
        /// a modal dialog is showing.
        /// A reference to the window is saved so multiple windows are not opened.
        /// </summary>
        Window _modelSelectionWindow;
        private void OpenModelSelectionsView(Node node)
        {
            // Only one selection window is kept at a time; a second request brings the open one to
            // the front instead.
            if (_modelSelectionWindow != null)
            {
                _modelSelectionWindow.Activate();
                return;
            }
            var window = new Views.ContentItems.ModelSelectionsWindow(node)
            {
                Owner = null
            };
            window.Show();
            window.Activate();
            // The reference is cleared only by ModelSelectionsWindowClosedEvent; if that event is
            // not published when the window closes, later requests call Activate on a closed
            // window.
            _modelSelectionWindow = window;
        }

        private void ModelSelectionsWindowClosed(Node node)
        {
            _modelSelectionWindow = null;
        }
    }
}
