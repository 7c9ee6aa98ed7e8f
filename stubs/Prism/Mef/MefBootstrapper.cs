// Stand-in for Prism 6's Prism.Mef.MefBootstrapper (Prism is not served): starts a MEF program.
// Run creates the logger and the module catalog, builds the AggregateCatalog (the program's
// assemblies, then the default Prism services it lacks), creates the CompositionContainer and
// exports the bootstrapper's own objects into it, sets the service locator, maps the region
// adapters and the default region behaviours, creates the shell (giving it the region manager and
// creating its regions), initializes it, and initializes every [ModuleExport] module.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;

namespace Prism.Mef
{
    /// <summary>
    /// A subclass must supply CreateShell and may override any other step; each step reads what the
    /// earlier ones set, so the container exists only after ConfigureAggregateCatalog, and the
    /// service locator is available only after ConfigureContainer has exported it.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        public void Run()
        {
            Run(true);
        }

        public virtual void Run(bool runWithDefaultConfiguration)
        {
            Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned no logger.");
            Logger.Log("Logger was created successfully", Category.Debug, Priority.Low);

            ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned no catalog.");
            ConfigureModuleCatalog();

            Logger.Log("Creating the aggregate catalog", Category.Debug, Priority.Low);
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            if (runWithDefaultConfiguration)
                RegisterDefaultTypesIfMissing();

            Logger.Log("Creating the MEF container", Category.Debug, Priority.Low);
            Container = CreateContainer() ?? throw new InvalidOperationException("CreateContainer returned no container.");
            ConfigureContainer();

            Logger.Log("Configuring the service locator", Category.Debug, Priority.Low);
            ConfigureServiceLocator();

            Logger.Log("Configuring the region adapters", Category.Debug, Priority.Low);
            ConfigureRegionAdapterMappings();
            ConfigureDefaultRegionBehaviors();

            Logger.Log("Creating the shell", Category.Debug, Priority.Low);
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.GetExportedValue<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            if (Container.GetExports<IModuleManager>().Any())
            {
                Logger.Log("Initializing the modules", Category.Debug, Priority.Low);
                InitializeModules();
            }

            Logger.Log("Bootstrapper sequence completed", Category.Debug, Priority.Low);
        }

        protected virtual ILoggerFacade CreateLogger()
        {
            return new TextLogger();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual AggregateCatalog CreateAggregateCatalog()
        {
            return new AggregateCatalog();
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        /// <summary>Adds the default Prism services whose contracts the catalog lacks.</summary>
        protected virtual void RegisterDefaultTypesIfMissing()
        {
            AggregateCatalog = DefaultPrismServiceRegistrar.RegisterRequiredPrismServicesIfMissing(AggregateCatalog);
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(AggregateCatalog);
        }

        protected virtual void ConfigureContainer()
        {
            RegisterBootstrapperProvidedTypes();
        }

        /// <summary>Exports the logger, the module catalog, the service locator and the catalog.</summary>
        protected virtual void RegisterBootstrapperProvidedTypes()
        {
            Container.ComposeExportedValue<ILoggerFacade>(Logger);
            Container.ComposeExportedValue<IModuleCatalog>(ModuleCatalog);
            Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(Container));
            Container.ComposeExportedValue<AggregateCatalog>(AggregateCatalog);
        }

        protected virtual void ConfigureServiceLocator()
        {
            var serviceLocator = Container.GetExportedValue<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        /// <summary>Maps ItemsControl and ContentControl to Prism's standard adapters.</summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var regionAdapterMappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            if (regionAdapterMappings != null)
            {
                // Prism's own bootstrapper also maps Selector to SelectorRegionAdapter; this stub
                // maps only these two control types.
                regionAdapterMappings.RegisterMapping(typeof(ItemsControl), ServiceLocator.Current.GetInstance<ItemsControlRegionAdapter>());
                regionAdapterMappings.RegisterMapping(typeof(ContentControl), ServiceLocator.Current.GetInstance<ContentControlRegionAdapter>());
            }
            return regionAdapterMappings;
        }

        /// <summary>Registers the behaviours every region gets (here the auto-populate behaviour).</summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var defaultRegionBehaviorTypesDictionary = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            // Prism's own bootstrapper also registers its other default region behaviours here,
            // such as the region-active-aware and region-member-lifetime ones; this stub adds only
            // auto-populate.
            defaultRegionBehaviorTypesDictionary?.AddIfMissing(AutoPopulateRegionBehavior.BehaviorKey, typeof(AutoPopulateRegionBehavior));
            return defaultRegionBehaviorTypesDictionary;
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            Container.GetExportedValue<IModuleManager>().Run();
        }
    }
}
