/*
 * Builds graph user controls for three kinds of data model (input, method and exhibit). Each
 * Create overload makes a GraphControlView and gives it to a RowsCountWatcher along with three
 * callbacks. The first builds a series provider, registers it with the configuration service and
 * loads its settings. The second wraps the resulting model in a GraphControlVM and sets that as
 * the control's DataContext. The third unregisters the provider and removes the watcher from the
 * factory's list, which is what keeps each watcher reachable until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Controls.GraphControl.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.View;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs
{
    /// <summary>
    /// MEF exports this under the contract name "Rows", so an import has to ask for
    /// IGraphControlFactory with that name to receive it.
    /// </summary>
    [Export("Rows", typeof(IGraphControlFactory))]
    internal class GraphControlFactory : NotifiableBase, IGraphControlFactory
    {
        #region Fields and Properties

        private readonly IChartConfigurationService _configurationService;
        /// <summary>
        /// Holds every watcher made by Create. Entries leave the list only through the watcher's
        /// cleanup callback, so a watcher whose callback never runs stays alive as long as the
        /// factory does.
        /// </summary>
        private List<RowsCountWatcher> _watchers = new List<RowsCountWatcher>();

        #endregion

        #region Construction

        /// <summary>
        /// MEF calls this constructor during composition and supplies the chart configuration
        /// service.
        /// </summary>
        [ImportingConstructor]
        public GraphControlFactory(IChartConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }
        #endregion

        #region Implementation of IGraphControlFactory

        /// <summary>
        /// The mode defaults to Values. The control comes back empty, and its view model is only
        /// attached once the watcher invokes the callbacks below.
        /// </summary>
        public UserControl Create(IInputModel dataModel, IDisplaySettingsProvider dispSettings, IChartConfiguration chartConfig,
            InputGraphMode mode = InputGraphMode.Values)
        {
            var graph = new GraphControlView();
            var watcher = new RowsCountWatcher(graph,
                () =>
                    {
                        // The `as` cast yields null when dispSettings is any other settings type,
                        // and that null is what the factory receives.
                        var seriesProvider = SeriesProviderFactory.Create<IInputModelSeriesProvider>(dataModel, chartConfig, dispSettings as ProjectDisplayFormatSettings);
                        // The provider is registered before its mode is set, and the settings
                        // lookup that follows uses this same registered instance.
                        _configurationService.RegisterDataSeriesProviderInstance(seriesProvider, chartConfig);
                        seriesProvider.GraphMode = mode;

                        var settings = _configurationService.GetSettingsProvider(seriesProvider);
                        settings.LoadSettings(false);

                        return new Tuple<ISeriesProvider, ISeriesProviderConfig>(seriesProvider, settings);
                    },

                (model, control) =>
                    {
                        // The view model is built from the model the watcher passes in, then
                        // assigned as the control's DataContext so the view's bindings resolve
                        // against it.
                        var vm = new GraphControlVM(model);
                        control.DataContext = vm;
                        return vm;
                    },

                x =>
                    {
                        // Undoes the registration made in the creation callback. Removing x from
                        // _watchers drops the factory's last reference to it.
                        _configurationService.UnregisterDataSeriesProviderInstance(x.SeriesProvider);
                        _watchers.Remove(x);
                    });

            _watchers.Add(watcher); //ensure we have strong ref

            return graph;
        }

        /// <summary>
        /// The method-model overload takes no graph mode and sets none on its provider. Otherwise
        /// it registers, loads settings and cleans up the same way as the input overload.
        /// </summary>
        public UserControl Create(IMethodModel dataModel, IDisplaySettingsProvider dispSettings, IChartConfiguration chartConfig)
        {
            var graph = new GraphControlView();
            var watcher = new RowsCountWatcher(graph,
                () =>
                    {
                        var provider = SeriesProviderFactory.Create<IMethodModelSeriesProvider>(dataModel, chartConfig,
                            dispSettings as ProjectDisplayFormatSettings);
                        _configurationService.RegisterDataSeriesProviderInstance(provider, chartConfig);

                        var settings = _configurationService.GetSettingsProvider(provider);
                        settings.LoadSettings(false);

                        return new Tuple<ISeriesProvider, ISeriesProviderConfig>(provider, settings);
                    },

                (model, control) =>
                    {
                        var vm = new GraphControlVM(model);
                        control.DataContext = vm;
                        return vm;
                    },

                x =>
                    {
                        _configurationService.UnregisterDataSeriesProviderInstance(x.SeriesProvider);
                        _watchers.Remove(x);
                    });

            _watchers.Add(watcher); //ensure we have strong ref

            return graph;
        }

        public UserControl Create(IExhibitModel dataModel, IDisplaySettingsProvider dispSettings, IChartConfiguration chartConfig, ExhibitGraphMode mode)
        {
            var graph = new GraphControlView();
            var watcher = new RowsCountWatcher(graph,
                () =>
                    {
                        IExhibitModelSeriesProviderBase provider;
                        // Picks the provider interface from the mode. Averages and StandTransform
                        // both use IExhibitModelSeriesProvider, and StandTransform passes an extra
                        // 0 to the factory.
                        switch (mode)
                        {
                            case ExhibitGraphMode.InverseCumulativeRatios:
                                provider = SeriesProviderFactory.Create<IInverseCumulativeExhibitModelSeriesProvider>(dataModel, chartConfig, dispSettings as ProjectDisplayFormatSettings);
                                break;
                            case ExhibitGraphMode.AverageBoxAndWhisker:
                                provider = SeriesProviderFactory.Create<IBoxWhiskerModelSeriesProvider>(dataModel, chartConfig, dispSettings as ProjectDisplayFormatSettings);
                                break;
                            case ExhibitGraphMode.Averages:
                                provider = SeriesProviderFactory.Create<IExhibitModelSeriesProvider>(dataModel, chartConfig, dispSettings as ProjectDisplayFormatSettings);
                                break;
                            case ExhibitGraphMode.StandTransform:
                                provider = SeriesProviderFactory.Create<IExhibitModelSeriesProvider>(dataModel, chartConfig, dispSettings as ProjectDisplayFormatSettings, 0);
                                break;
                            default:
                                // This throw sits inside the callback, so an unknown mode does not
                                // fail when Create returns. It surfaces only when the watcher
                                // invokes the callback.
                                throw new ArgumentOutOfRangeException("mode", mode, null);
                        }
                        
                        _configurationService.RegisterDataSeriesProviderInstance(provider, chartConfig);
                        // The mode is stored on the provider after registration, matching the
                        // order used by the input-model overload.
                        provider.GraphMode = mode;

                        var settings = _configurationService.GetSettingsProvider(provider);
                        settings.LoadSettings(false);

                        return new Tuple<ISeriesProvider, ISeriesProviderConfig>(provider, settings);
                    },

                (model, control) =>
                    {
                        var vm = new GraphControlVM(model);
                        control.DataContext = vm;
                        return vm;
                    },

                x =>
                    {
                        _configurationService.UnregisterDataSeriesProviderInstance(x.SeriesProvider);
                        _watchers.Remove(x);
                    });

            _watchers.Add(watcher); //ensure we have strong ref

            return graph;
        }
        #endregion

    }
}
