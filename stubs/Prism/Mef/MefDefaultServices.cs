// Stand-in for Prism 6's Prism.Mef default services (Prism is not served): the MEF exports of the
// Prism types the project imports (the event aggregator, the region manager, the view registry, the
// region behaviour factory, the adapter mappings, the standard adapters and the auto-populate
// behaviour). The bootstrapper adds each to its catalog unless the catalog already exports its
// contract.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using CommonServiceLocator;
using Prism.Events;
using Prism.Logging;
using Prism.Mef.Modularity;
using Prism.Modularity;
using Prism.Regions;

namespace Prism.Mef.Events
{
    /// <summary>
    /// Every part here is a shared single instance except the auto-populate behaviour, which the
    /// container creates anew for each import; the importing constructors draw the service locator,
    /// the view registry and the behaviour factory from the same container.
    /// </summary>
    [Export(typeof(IEventAggregator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefEventAggregator : EventAggregator
    {
    }
}

namespace Prism.Mef.Regions
{
    [Export(typeof(IRegionManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionManager : RegionManager
    {
    }

    [Export(typeof(IRegionViewRegistry))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionViewRegistry : RegionViewRegistry
    {
        [ImportingConstructor]
        public MefRegionViewRegistry(IServiceLocator serviceLocator) : base(serviceLocator)
        {
        }
    }

    [Export(typeof(IRegionBehaviorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionBehaviorFactory : RegionBehaviorFactory
    {
        [ImportingConstructor]
        public MefRegionBehaviorFactory(IServiceLocator serviceLocator) : base(serviceLocator)
        {
        }
    }

    [Export(typeof(RegionAdapterMappings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionAdapterMappings : RegionAdapterMappings
    {
    }

    [Export(typeof(AutoPopulateRegionBehavior))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MefAutoPopulateRegionBehavior : AutoPopulateRegionBehavior
    {
        [ImportingConstructor]
        public MefAutoPopulateRegionBehavior(IRegionViewRegistry regionViewRegistry) : base(regionViewRegistry)
        {
        }
    }

    [Export(typeof(ContentControlRegionAdapter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefContentControlRegionAdapter : ContentControlRegionAdapter
    {
        [ImportingConstructor]
        public MefContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }
    }

    [Export(typeof(ItemsControlRegionAdapter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefItemsControlRegionAdapter : ItemsControlRegionAdapter
    {
        [ImportingConstructor]
        public MefItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }
    }
}

namespace Prism.Mef
{
    internal static class DefaultPrismServiceRegistrar
    {
        /// <summary>
        /// Prism's own registrar also adds further defaults, such as its module initializer, module
        /// type loader and navigation service; here, such a contract has no export unless the
        /// program supplies one.
        /// </summary>
        private static readonly Type[] DefaultTypes =
        {
            typeof(Events.MefEventAggregator),
            typeof(Regions.MefRegionManager),
            typeof(Regions.MefRegionViewRegistry),
            typeof(Regions.MefRegionBehaviorFactory),
            typeof(Regions.MefRegionAdapterMappings),
            typeof(Regions.MefAutoPopulateRegionBehavior),
            typeof(Regions.MefContentControlRegionAdapter),
            typeof(Regions.MefItemsControlRegionAdapter),
            typeof(MefModuleManager),
        };

        /// <summary>
        /// Adds the default parts whose contracts the catalog does not export yet.
        /// </summary>
        public static AggregateCatalog RegisterRequiredPrismServicesIfMissing(AggregateCatalog aggregateCatalog)
        {
            var present = new HashSet<string>(aggregateCatalog.Parts.SelectMany(p => p.ExportDefinitions).Select(e => e.ContractName));
            var missing = new TypeCatalog(DefaultTypes).Parts
                .Where(p => !p.ExportDefinitions.Any(e => present.Contains(e.ContractName)))
                .ToList();
            aggregateCatalog.Catalogs.Add(new PartsCatalog(missing));
            return aggregateCatalog;
        }

        private class PartsCatalog : ComposablePartCatalog
        {
            private readonly IQueryable<ComposablePartDefinition> _parts;

            public PartsCatalog(IEnumerable<ComposablePartDefinition> parts)
            {
                _parts = parts.ToList().AsQueryable();
            }

            public override IQueryable<ComposablePartDefinition> Parts => _parts;
        }
    }
}

namespace Prism.Mef.Modularity
{
    /// <summary>The metadata of a [ModuleExport].</summary>
    public interface IModuleExport
    {
        string ModuleName { get; }

        Type ModuleType { get; }
    }

    public class ModuleInitializeException : Exception
    {
        public ModuleInitializeException(string moduleName, Exception innerException)
            : base("An exception occurred while initializing module '" + moduleName + "': " + innerException.Message, innerException)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }

    /// <summary>
    /// Initializes every module exported with [ModuleExport] in the container, each once, in the
    /// order the container gives them; each is entered in the module catalog.
    /// </summary>
    [Export(typeof(IModuleManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _moduleCatalog;
        private readonly ILoggerFacade _logger;

        [ImportingConstructor]
        public MefModuleManager(IModuleCatalog moduleCatalog, ILoggerFacade logger)
        {
            _moduleCatalog = moduleCatalog;
            _logger = logger;
        }

        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules { get; set; }

        /// <summary>
        /// Prism's own module manager also orders modules by their declared dependencies and leaves
        /// on-demand modules for later; this one initializes each imported module in the order it
        /// is enumerated, and its metadata carries only a name and a type.
        /// </summary>
        public void Run()
        {
            foreach (var import in ImportedModules ?? Enumerable.Empty<Lazy<IModule, IModuleExport>>())
            {
                var name = import.Metadata.ModuleName;
                var info = _moduleCatalog.Modules.FirstOrDefault(m => m.ModuleName == name);
                if (info == null)
                {
                    info = new ModuleInfo(name, import.Metadata.ModuleType.AssemblyQualifiedName);
                    _moduleCatalog.AddModule(info);
                }
                if (info.State != ModuleState.NotStarted)
                    continue;

                info.State = ModuleState.Initializing;
                try
                {
                    import.Value.Initialize();
                }
                catch (Exception ex)
                {
                    throw new ModuleInitializeException(name, ex);
                }
                info.State = ModuleState.Initialized;
                _logger.Log("Module " + name + " initialized", Category.Debug, Priority.Low);
            }
        }
    }
}
