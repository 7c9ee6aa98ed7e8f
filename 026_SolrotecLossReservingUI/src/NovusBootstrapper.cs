/*
 * Bootstraps the Prism MEF application. Prism's MefBootstrapper runs these overrides in its own
 * order: it fills the aggregate catalog, configures the container, sets up region adapter mappings
 * and default region behaviors, and finally creates and shows the shell. ConfigureContainer adds
 * hand-built exports for services that MEF cannot compose on its own, and CreateShell passes the
 * constructor's open action on to the Shell. The shell, the region adapters and the hand-built
 * exports all come from the container that the catalog feeds.
 */
using System.Windows;
using Prism.Mef;
using CommonServiceLocator;
using Prism.Regions;
using Solrotec.LossReserving.UI.Common;
using Solrotec.Prism.RegionAdapter;
using Solrotec.LossReserving.UI.Controls.FloatingWindow;
using System.ComponentModel.Composition.Hosting;
using Solrotec.Data.Interfaces;
using Solrotec.Data.Net;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using System;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using System.IO;
using Newtonsoft.Json;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections;
using Solrotec.ReservePro.Service;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// This is the bootstrapper for application-specific infrastructure
    /// </summary>
    public class NovusBootstrapper : MefBootstrapper
    {
        /// <summary>
        /// This field is held only until CreateShell hands it to the Shell.
        /// </summary>
        private Action<ProjectController> _openAction;


        public NovusBootstrapper(Action<ProjectController> openAction)
        {
            _openAction = openAction;
        }

        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            // Each assembly is located through one of its types; apart from what the base call
            // added, any assembly not listed here contributes no exports to the container.
            foreach (var item in new AssemblyCatalog[] {
                                new AssemblyCatalog(typeof(Solrotec.Prism.Module).Assembly),
                                new AssemblyCatalog(typeof(Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.UI.Common.Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.UI.Controls.Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.UI.Infrastructure.Module).Assembly),
                                new AssemblyCatalog(typeof(ViewModel.Module).Assembly),
                                new AssemblyCatalog(typeof(Belnevan.Client.Common.Module).Assembly),
                                new AssemblyCatalog(typeof(Solrotec.ReservePro.Navigation.Module).Assembly),
                                new AssemblyCatalog(typeof(Solrotec.ReservePro.Service.Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.UI.Views.Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.CompositeManager.CompositeManager).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.Services.Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.UI.Dialogs.Module).Assembly),
                                new AssemblyCatalog(typeof(LossReserving.UI.Graphs.Module).Assembly),
                                new AssemblyCatalog(typeof(Solrotec.Data.Net.Module).Assembly),
                                new AssemblyCatalog(typeof(ZentaBex.DesktopIntegration.WebApi.Sdk.Module).Assembly)
                            })
                this.AggregateCatalog.Catalogs.Add(item);
        }

        protected override DependencyObject CreateShell()
        {
            // Save action for a later stage, after the shell is fully initialized
            var parentShell = ServiceLocator.Current.GetInstance<Shell>();
            parentShell.OpenAction = _openAction;
            // Clearing the field leaves the Shell as the only holder of the action.
            _openAction = null;
            // The Shell receives the MEF container itself; the returned shell becomes this.Shell,
            // which InitializeShell later casts to Window.
            parentShell.ConfigureContainer(Container);
            return parentShell;
        }

        protected override void ConfigureContainer()
        {
            // This runs after the base call so the container exists. Three exports are then added
            // by hand: a stat data source selector, one LocalDataConfigurationStore shared by
            // every importer of IDataConfigurationStore (its constructor creates the DataConfig
            // folder at this point), and the chart default options loaded from SysCharts.dat.
            base.ConfigureContainer();

            // Build Up a collection of stat data source managers. Some implementations
            // take constructor parameters, so We can't configure these using MEF alone.
            IEnumerable<Lazy<IStatDataSourceManager>> exports = Container.GetExports<IStatDataSourceManager>();

            // The selector is built from every IStatDataSourceManager export together with the key
            // "Remote"; the exports are left lazy, so no manager is created here.
            AttributedModelServices.ComposeExportedValue<IServiceSelector<IStatDataSourceManager>>(
                Container,
                new ServiceSelector<IStatDataSourceManager>(exports, "Remote"));

            // Build Up a collection of Data Configuration stores.
            AttributedModelServices.ComposeExportedValue<IDataConfigurationStore>(
                Container,
                new LocalDataConfigurationStore());

            // Configure the default options for iChartViewModels.
            AttributedModelServices.ComposeExportedValue<IChartDefaultOptionsProvider>(
                Container,
                LoadChartDefaultOptions());
        }

        private SystemChartDefaultOptionsProvider LoadChartDefaultOptions()
        {
            // SysCharts.dat is JSON read from the run directory. A missing file is not logged,
            // while a read or parse failure is logged, and both fall back to a provider built with
            // two null arguments.
            string dataFile = Path.Combine(Utilities.GetRunDirectory(true), "SysCharts.dat");
            try
            {
                if (File.Exists(dataFile))
                {
                    using (var fileStream = File.OpenText(dataFile))
                    using (var reader = new JsonTextReader(fileStream))
                    {
                        JsonSerializer serializer = JsonSerializer.Create();
                        return serializer.Deserialize<SystemChartDefaultOptionsProvider>(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Log("Cannot load SysCharts.dat", ex, "LoadChartDefaultOptions");
            }
            return new SystemChartDefaultOptionsProvider(null, null);
        }

        protected override void InitializeShell()
        {
            // Shell must be a Window or this cast throws; it becomes the application's main window
            // before it is shown.
            Application.Current.MainWindow = (Window)this.Shell;
            Application.Current.MainWindow.Show();
        }

        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            IRegionBehaviorFactory regionBehaviorFactory = base.ConfigureDefaultRegionBehaviors();
            // AddIfMissing keeps any behavior already registered under this key; the null check
            // only guards the base result.
            regionBehaviorFactory?.AddIfMissing("RegionAwareBehaviour", typeof(Solrotec.Prism.RegionBehaviors.RegionAwareBehaviour));
            return regionBehaviorFactory;
        }


        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            RegionAdapterMappings regionAdapterMappings = base.ConfigureRegionAdapterMappings();
            // Maps four host control types to their adapters. Only the accordion adapter is taken
            // from the container directly; the others come through the service locator, which the
            // bootstrapper has already set up by this stage.
            regionAdapterMappings.RegisterMapping(typeof(Common.Node), ServiceLocator.Current.GetInstance<NodeRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(System.Windows.Controls.Accordion), Container.GetExportedValue<AccordionRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(Desktop), ServiceLocator.Current.GetInstance<DesktopRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(Shell), ServiceLocator.Current.GetInstance<WindowRegionAdapter>());
            return regionAdapterMappings;
        }
    }
}
