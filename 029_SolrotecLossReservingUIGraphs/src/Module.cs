/*
 * Registers five kinds of chart series provider when the module initializes: input, method,
 * exhibit, inverse cumulative exhibit, and box-whisker. Each kind gets three things.
 * SeriesProviderFactory receives a creation lambda and a cloner, and the imported chart
 * configuration service receives a factory for the settings config. The creation lambdas cast the
 * incoming model to the matching model interface and wrap the configuration and settings in a new
 * DisplaySettings. The cloners build a provider of the same kind for another catalog item: they
 * keep the existing provider's source chart configuration and display settings provider, and fetch
 * the new model from that provider's segment by the reference's RPID.
 */
using Solrotec.LossReserving.UI.Graphs.Configs;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;

using Prism.Mef.Modularity;
using Prism.Modularity;

using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.Graphs
{
    /// <summary>
    /// Exported through MEF so Prism can discover and load the module; composition fills the
    /// imported service field before Initialize uses it.
    /// </summary>
    [ModuleExport(typeof(Graphs.Module))]
    public class Module : IModule
    {
        
        #region Fields
        
        /// <summary>
        /// Supplied by MEF composition; RegisterConfigProviders dereferences it, so Initialize only
        /// works once the import is satisfied.
        /// </summary>
        [Import]
        private IChartConfigurationService _chartService;

        #endregion Fields

        
        #region Methods

        /// <summary>
        /// Registers every factory and cloner with the series factory first, then every
        /// settings-config factory with the chart service.
        /// </summary>
        public void Initialize()
        {
           
            RegisterSeriesProviders();
            RegisterConfigProviders();
        }

        /// <summary>
        /// Each creation lambda receives model, configuration, settings and mapping, and only the
        /// exhibit lambda passes the mapping on. The box-whisker lambda uses "as", so a model that
        /// is not an exhibit reaches the provider as null instead of throwing a cast exception.
        /// </summary>
        private void RegisterSeriesProviders()
        {
            //InputModelSeriesProvider
            SeriesProviderFactory.RegisterSeriesProvider<IInputModelSeriesProvider>((model, configuration, settings, mapping) => new InputModelSeriesProvider((Prirebex.Model.Interface.IInputModel) model, new DisplaySettings(configuration, settings, (Prirebex.Model.Interface.IInputModel)model)), InputSeriesProviderClonner);
            //MethodModelSeriesProvider
            SeriesProviderFactory.RegisterSeriesProvider<IMethodModelSeriesProvider>((model, configuration, settings, mapping) => new MethodModelSeriesProvider((Prirebex.Model.Interface.IMethodModel) model, new DisplaySettings(configuration, settings, "N")), MethodSeriesProviderClonner);
            //ExhibitModelSeriesProvider
            SeriesProviderFactory.RegisterSeriesProvider<IExhibitModelSeriesProvider>((model, configuration, settings, mapping) => new ExhibitModelSeriesProvider((Prirebex.Model.Interface.IExhibitModel) model, new DisplaySettings(configuration, settings, (Prirebex.Model.Interface.IExhibitModel) model), mapping, true), ExhibitSeriesProviderClonner);
            //InverseCumulativeExhibitModelSeriesProvider
            SeriesProviderFactory.RegisterSeriesProvider<IInverseCumulativeExhibitModelSeriesProvider>((model, configuration, settings, mapping) => new InverseCumulativeExhibitModelSeriesProvider((Prirebex.Model.Interface.IExhibitModel) model, new DisplaySettings(configuration, settings, (Prirebex.Model.Interface.IExhibitModel) model)), InverseCumulativeSeriesProviderClonner);
            //BoxWhiskerSeriesProvider
            SeriesProviderFactory.RegisterSeriesProvider<IBoxWhiskerModelSeriesProvider>((model, configuration, settings, mapping) => new BoxWhiskerModelSeriesProvider(model as Prirebex.Model.Interface.IExhibitModel, new DisplaySettings(configuration, settings, model as Prirebex.Model.Interface.IExhibitModel)), BoxWhiskerSeriesProviderClonner);
        }
        /// <summary>
        /// Each lambda turns a provider and a configuration into its settings config. The inverse
        /// cumulative kind reuses the exhibit config type.
        /// </summary>
        private void RegisterConfigProviders()
        {
            _chartService.RegisterSeriesSettingsProvider<IInputModelSeriesProvider>((provider, configuration) => new InputSeriesProviderConfig(provider, configuration));
            // The lambda captures the service, so DefaultSeriesProvider is read each time a config
            // is built, not once at registration.
            _chartService.RegisterSeriesSettingsProvider<IMethodModelSeriesProvider>((provider, configuration) => new MethodSeriesProviderConfig(provider, configuration, _chartService.DefaultSeriesProvider));
            _chartService.RegisterSeriesSettingsProvider<IExhibitModelSeriesProvider>((provider, configuration) => new ExhibitSeriesProviderConfig(provider, configuration));
            _chartService.RegisterSeriesSettingsProvider<IInverseCumulativeExhibitModelSeriesProvider>((provider, configuration) => new ExhibitSeriesProviderConfig(provider, configuration));
            _chartService.RegisterSeriesSettingsProvider<IBoxWhiskerModelSeriesProvider>((provider, configuration) => new BoxWhiskerSeriesProviderConfig(provider, configuration));
        }

        /// <summary>
        /// The new DisplaySettings takes its model from the existing provider's SourceModel. The
        /// series itself is built from the exhibit looked up by the reference.
        /// </summary>
        private IBoxWhiskerModelSeriesProvider BoxWhiskerSeriesProviderClonner(ISeriesProvider provider, Prirebex.Model.CatalogItemReference reference)
        {
            #region Fields

            var displaySettings = provider.DisplaySettings;
            DisplaySettings settings = new DisplaySettings(displaySettings.SourceChartConfiguration,
                displaySettings.SourceDisplaySettingsProvider, ((IBoxWhiskerModelSeriesProvider)provider).SourceModel);

            #endregion

            // The replacement exhibit comes from the segment of the provider being cloned, found
            // by the reference's RPID.
            return new BoxWhiskerModelSeriesProvider(provider.SourceModelBase.Segment.GetExhibit(reference.RPID), settings);
        }

        private IMethodModelSeriesProvider MethodSeriesProviderClonner(ISeriesProvider provider, Prirebex.Model.CatalogItemReference reference)
        {
            #region Fields

            var displaySettings = provider.DisplaySettings;
            // Method graphs use the "N" number format, as the provider registration does.
            DisplaySettings settings = new DisplaySettings(displaySettings.SourceChartConfiguration,
                displaySettings.SourceDisplaySettingsProvider,
                "N");

            #endregion

            // Looks up the method by RPID in the same segment as the provider being cloned.
            return new MethodModelSeriesProvider(provider.SourceModelBase.Segment.GetMethod( reference.RPID),settings);
        }

        private IInputModelSeriesProvider InputSeriesProviderClonner(ISeriesProvider provider,
          Prirebex.Model.CatalogItemReference reference)
        {
            #region Fields

            var displaySettings = provider.DisplaySettings;
            DisplaySettings settings = new DisplaySettings(displaySettings.SourceChartConfiguration,
                displaySettings.SourceDisplaySettingsProvider,
                ((IInputModelSeriesProvider) provider).SourceModel);

            #endregion

            // Looks up the input by RPID in the same segment as the provider being cloned.
            return new InputModelSeriesProvider(provider.SourceModelBase.Segment.GetInput(reference.RPID), settings);
        }

        private IInverseCumulativeExhibitModelSeriesProvider InverseCumulativeSeriesProviderClonner(
            ISeriesProvider provider, Prirebex.Model.CatalogItemReference reference)
        {
            #region Fields

            var displaySettings = provider.DisplaySettings;
            // This cast targets the concrete provider class rather than its interface, so the
            // existing provider must be that class.
            DisplaySettings settings = new DisplaySettings(displaySettings.SourceChartConfiguration,
                displaySettings.SourceDisplaySettingsProvider,
                ((InverseCumulativeExhibitModelSeriesProvider)provider).SourceModel);

            #endregion

            return new InverseCumulativeExhibitModelSeriesProvider(provider.SourceModelBase.Segment.GetExhibit(reference.RPID), settings);
        }

        private IExhibitModelSeriesProvider ExhibitSeriesProviderClonner(ISeriesProvider provider,
            Prirebex.Model.CatalogItemReference reference)
        {
            #region Fields

            var displaySettings = provider.DisplaySettings;
            DisplaySettings settings = new DisplaySettings(displaySettings.SourceChartConfiguration,
                displaySettings.SourceDisplaySettingsProvider,
                ((IExhibitModelSeriesProvider) provider).SourceModel);

            #endregion

            // Carries the existing provider's MappedToColumn into the clone, so a clone of a
            // column-mapped exhibit stays mapped to that column.
            return new ExhibitModelSeriesProvider(provider.SourceModelBase.Segment.GetExhibit(reference.RPID), settings, ((IExhibitModelSeriesProvider) provider).MappedToColumn, true);
        }

        #endregion
    }
}
