/*
 * Drives a graph toolbar. Its commands open the source table, a visible-series settings dialog and
 * a style manager, each through a Prism InteractionRequest that the view turns into a window.
 * Results are read from the Confirmation right after Raise returns, which reflects the user's
 * choice only when the view shows the dialog modally. Style and series edits are applied live,
 * then either saved or rolled back according to that flag. Chart data comes from the
 * IGraphControlVM passed to the constructor.
 */
using Prirebex.Model.Interface;
using Prirebex.ViewModel.Interactions;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Controls.GraphSettings.ViewModel;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    internal class GraphToolbarVM : NotifiableBase, IGraphToolbar
    {
        #region Fields

        [Import]
        private IChartConfigurationService _configurationService;

        private bool _showSlidingSettings;

        #endregion Fields

        #region Interactions
        private readonly InteractionRequest<TableNotification> _openSourceRequest = new InteractionRequest<TableNotification>();
        private readonly InteractionRequest<Confirmation> _openSettingsRequest = new InteractionRequest<Confirmation>();
        private readonly InteractionRequest<Confirmation> _openStyleManagerRequest = new InteractionRequest<Confirmation>();

        #endregion

        public ICommand OpenSourceCommand { get; }
        public ICommand OpenSettingsCommand { get; }
        public ICommand OpenStyleManagerCommand { get; }
        /// <summary>
        /// Placeholder reset command whose can-execute check always returns false, which keeps any
        /// bound control disabled.
        /// </summary>
        public ICommand ResetSeriesSelectionCommand { get; } = new DelegateCommand<object>(
             (turnOn) => { },
             (turnOn) => { return false; } // Disable
           );

        public GraphToolbarVM(IGraphControlVM graph)
        {
            Graph = graph;
            // The instance from the global service locator replaces any MEF-imported value, so the
            // service is set even when no composition ran on this object.
            _configurationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IChartConfigurationService>();

            OpenSourceCommand = new DelegateCommand(OpenSource);
            OpenSettingsCommand = new DelegateCommand(OpenSettings);
            OpenStyleManagerCommand = new DelegateCommand(OpenStyleManager);
            // Registered with Anchors, so the service reference is cleared when the anchors are
            // released.
            Anchors.Add(Disposable.Create(() => { _configurationService = null; }));
        }

        #region Interactions

        public IInteractionRequest OpenSourceRequest => _openSourceRequest;
        public IInteractionRequest OpenSettingsRequest => _openSettingsRequest;
        public IInteractionRequest OpenStyleManagerRequest => _openStyleManagerRequest;

        /// <summary>
        /// Get\Set value that indicate whether settings window should be visible or not
        /// </summary>
        public bool ShowSlidingSettings { get { return _showSlidingSettings; } set { SetProperty(ref _showSlidingSettings, value); } }

        #endregion

        /// <inheritdoc />
        public IGraphControlVM Graph { get; }

        /// <inheritdoc />
        public bool HasHelpToolTip => Graph?.Chart?.HelpToolTip != null;

        /// <inheritdoc />
        public object HelpToolTip => Graph?.Chart?.HelpToolTip;

        /// <inheritdoc />
        public IEnumerable<IDataAdapter> SettingAdapters => Graph?.Chart?.Series?
                                                                .OfType<IChartSeriesBaseVM<IDataAdapter>>()
                                                                .Select(a => a.Adapter)
                                                                .Where(a => !a.IsExcluded);

        /// <summary>
        /// Yields the same sequence as SettingAdapters: the adapters of chart series that wrap an
        /// IDataAdapter and are not excluded. The result is null when the graph, chart or series
        /// list is missing.
        /// </summary>
        public IEnumerable<IDataAdapter> Series => SettingAdapters;

        public void OpenSource()
        {
            var table = Graph?.Model?.SourceModelBase;
            // The source can open only when there is both a segment and a catalog reference;
            // otherwise the command does nothing.
            if (table?.Segment == null || table.CatalogRef == null)
                return;

            var segment = table.Segment;
            // The notification carries the segment and its reference resolved for the graph's
            // Rpid.
            var notification = new TableNotification(segment, segment.GetReference(Graph.Rpid));

            _openSourceRequest?.Raise(notification);
        }

        /// <inheritdoc />
        public async void OpenStyleManager()
        {
            var styleManager = Graph.StyleManager;

            if (styleManager == null)
                return;

            // Styles are refreshed, backed up and saved before the dialog opens, so a cancel can
            // restore exactly this snapshot.
            styleManager.UpdateStyles();
            styleManager.BackupStyles();
            styleManager.StylesRepository.Save();

            var confirmation = new Confirmation { Content = styleManager, Title = "Graph Style Manager" };
            _openStyleManagerRequest.Raise(confirmation);
            // On confirm, the edited styles are pushed back and saved again. On cancel,
            // RestoreStyles returns to the backup taken above.
            if (confirmation.Confirmed)
            {
                styleManager.UpdateStylesBack();
                styleManager.StylesRepository.Save();
            }
            else
            {
                styleManager.RestoreStyles();
            }
        }

        public async void OpenSettings()
        {
            // The provider is disposed only after the dialog closes and the save or reload below
            // has run, so the reset lambda can use it while the dialog is open.
            using (var settingsProvider = _configurationService.GetSettingsProvider(Graph.Model))
            {
                // The flag starts true when the provider reports no series override.
                var vm = new GraphSettings.ViewModel.GraphSettingsVM { UseSystemSeries = !settingsProvider.HasSeriesOverride };
                // A working Reset command is installed only when default series exist; otherwise
                // the disabled placeholder from GraphSettingsVM stays.
                if (settingsProvider.DefaultSeries != null)
                {
                    vm.ResetSeriesSelectionCommand = new NamedDelegateCommand<object>(
                      _ =>
                      {
                          // Reset reloads with true only while the system-series flag is on; when
                          // the flag is off it does nothing.
                          if (vm.UseSystemSeries)
                              settingsProvider.LoadSettings(true);
                      }
                    )
                    { Text = "Reset", IsActive = true };
                }

                vm.Series.AddRange(SettingAdapters);

                var confirmation = new Confirmation { Content = vm, Title = "Graph visible series" };
                _openSettingsRequest.Raise(confirmation);

                // Confirm saves the settings along with the chosen flag. Cancel instead reloads
                // the stored settings with false.
                if (confirmation.Confirmed)
                {
                    settingsProvider.SaveSettings(vm.UseSystemSeries);
                }
                else
                {
                    settingsProvider.LoadSettings(false);
                }

            }

        }
    }
}
