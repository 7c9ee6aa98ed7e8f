using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using CommonServiceLocator;
using Prirebex.Model;
using Prism.Events;
using Prism.Logging;
using Prism.Mef.Events;
using Prism.Mef.Modularity;
using Prism.Mef.Regions;
using Prism.Modularity;
using Prism.Regions;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common.TaskManager;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Xunit;

// The service locator and the configuration folder are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solrotec.LossReserving.UI.Tests
{
    /// <summary>
    /// One run of the program's NovusBootstrapper over the MefBootstrapper stand-in, with the
    /// steps that need WPF (the shell, the adapters of WPF controls, the default services that
    /// adapt WPF controls) left out: its own container set-up, the region behaviours and the
    /// modules of two of its catalog's assemblies run as in the program.
    /// </summary>
    public class BootstrapperRun
    {
        public BootstrapperRun()
        {
            TestFolders.Init();
            // The chart defaults the bootstrapper reads from the run directory.
            File.WriteAllText(Path.Combine(Utilities.GetRunDirectory(false), "SysCharts.dat"),
                "{ 'columnCharts': [ { 'tables': [ 1005 ], 'options': { 'SelectedSeries': [ { 'ChartType': 'Column' } ] } } ]," +
                "  'comparisons': [ { 'Base': 12, 'Compared': [ 13 ] }, { 'Base': 1005, 'Compared': [ 1006, 1007 ] } ] }");
            Bootstrapper = new TestBootstrapper();
            Bootstrapper.Run();
        }

        public TestBootstrapper Bootstrapper { get; }
    }

    public class TestBootstrapper : NovusBootstrapper
    {
        public TestBootstrapper() : base(pc => { })
        {
        }

        public List<string> Steps { get; } = new List<string>();

        public CompositionContainer Composed => Container;

        public IModuleCatalog Modules => ModuleCatalog;

        protected override ILoggerFacade CreateLogger()
        {
            Steps.Add("Logger");
            return new TextLogger(TextWriter.Null);
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            Steps.Add("ModuleCatalog");
            return base.CreateModuleCatalog();
        }

        protected override void ConfigureAggregateCatalog()
        {
            Steps.Add("AggregateCatalog");
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Solrotec.Data.Net.Module).Assembly));
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(ZentaBex.DesktopIntegration.WebApi.Sdk.Module).Assembly));
            AggregateCatalog.Catalogs.Add(new TypeCatalog(typeof(RecordingModule)));
            // Mono can't list the types of the program's WPF assemblies: their two exports that
            // run here are taken by type.
            AggregateCatalog.Catalogs.Add(new TypeCatalog(typeof(NovusTaskManager), typeof(LogTelemetry)));
        }

        protected override void RegisterDefaultTypesIfMissing()
        {
            Steps.Add("Defaults");
            AggregateCatalog.Catalogs.Add(new TypeCatalog(typeof(MefEventAggregator), typeof(MefRegionViewRegistry),
                                                          typeof(MefRegionBehaviorFactory), typeof(MefModuleManager)));
        }

        protected override void ConfigureContainer()
        {
            Steps.Add("Container");
            base.ConfigureContainer();
        }

        protected override void ConfigureServiceLocator()
        {
            Steps.Add("ServiceLocator");
            base.ConfigureServiceLocator();
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            Steps.Add("RegionAdapters");
            return null;
        }

        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            Steps.Add("RegionBehaviors");
            return base.ConfigureDefaultRegionBehaviors();
        }

        protected override DependencyObject CreateShell()
        {
            Steps.Add("Shell");
            return null;
        }

        protected override void InitializeModules()
        {
            Steps.Add("Modules");
            base.InitializeModules();
        }
    }

    /// <summary>
    /// The program's own catalog, as NovusBootstrapper builds it, without the rest of the run.
    /// </summary>
    public class CatalogBootstrapper : NovusBootstrapper
    {
        public CatalogBootstrapper() : base(pc => { })
        {
        }

        public AggregateCatalog ProgramCatalog()
        {
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            return AggregateCatalog;
        }
    }

    [ModuleExport("Recording", typeof(RecordingModule))]
    public class RecordingModule : IModule
    {
        public static IEventAggregator InitializedWith;

        private readonly IEventAggregator _eventAggregator;

        [ImportingConstructor]
        public RecordingModule(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            InitializedWith = _eventAggregator;
        }
    }

    public class BootstrapperTests : IClassFixture<BootstrapperRun>
    {
        private readonly TestBootstrapper _bootstrapper;

        public BootstrapperTests(BootstrapperRun run)
        {
            _bootstrapper = run.Bootstrapper;
        }

        // Run takes Prism's steps in order and initializes every [ModuleExport] module of the
        // catalog once, with its imports from the container.
        [Fact]
        public void RunConfiguresInOrderAndInitializesTheModules()
        {
            Assert.Equal(new[] { "Logger", "ModuleCatalog", "AggregateCatalog", "Defaults", "Container", "ServiceLocator",
                                 "RegionAdapters", "RegionBehaviors", "Shell", "Modules" }, _bootstrapper.Steps);
            Assert.Equal(new[] { "Recording", "ZentaBex.DesktopIntegration.WebApi.Sdk.Module" },
                         _bootstrapper.Modules.Modules.Select(m => m.ModuleName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.All(_bootstrapper.Modules.Modules, m => Assert.Equal(ModuleState.Initialized, m.State));
            Assert.Same(ServiceLocator.Current.GetInstance<IEventAggregator>(), RecordingModule.InitializedWith);
        }

        // The program's container: the remote statistics data source is the preferred one, data
        // configurations are kept in files, and every region gets the RegionAwareBehaviour.
        [Fact]
        public void ContainerHoldsTheProgramsServices()
        {
            var selector = _bootstrapper.Composed.GetExportedValue<IServiceSelector<IStatDataSourceManager>>();
            Assert.IsType<Solrotec.Data.Net.RemoteStatDataSourceManager>(selector.Selected);
            Assert.IsType<LocalDataConfigurationStore>(ServiceLocator.Current.GetInstance<IDataConfigurationStore>());
            var behaviors = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            Assert.True(behaviors.ContainsKey("RegionAwareBehaviour"));
            Assert.True(behaviors.ContainsKey(AutoPopulateRegionBehavior.BehaviorKey));
        }

        // The program's catalog holds the assemblies of the task manager and the telemetry, and the
        // program's container gives Global.TaskManager, the service locator's task manager, and the
        // telemetry, which writes each event, with the properties set at the time, to 010's log.
        [Fact]
        public void TheProgramsCatalogComposesTheTaskManagerAndTelemetry()
        {
            var assemblies = new CatalogBootstrapper().ProgramCatalog().Catalogs.OfType<AssemblyCatalog>().Select(c => c.Assembly).ToList();
            Assert.Contains(typeof(NovusTaskManager).Assembly, assemblies);
            Assert.Contains(typeof(LogTelemetry).Assembly, assemblies);

            Assert.IsType<NovusTaskManager>(ServiceLocator.Current.GetInstance<ITaskManager>());
            Assert.Same(ServiceLocator.Current.GetInstance<ITaskManager>(), Solrotec.LossReserving.UI.Common.Global.TaskManager);
            var telemetry = _bootstrapper.Composed.GetExportedValue<Solrotec.LossReserving.UI.Infrastructure.ITelemetry>();
            telemetry.SetTelemetryProperty("Data Shape Parameters", "12x12");
            telemetry.TrackEvent("AriusDesktop.Open Project");
            telemetry.RemoveTelemetryProperty("Data Shape Parameters");
            telemetry.TrackException(new InvalidOperationException("no engine"));
            var log = File.ReadAllText(Path.Combine(Utilities.ConfigurationDir, "Arius.Log"));
            Assert.Contains("Telemetry event AriusDesktop.Open Project [Data Shape Parameters=12x12]", log);
            Assert.Contains("TrackException --> Telemetry exception: System.InvalidOperationException: no engine", log);
        }

        // With a DataServer licence entry the SDK logs to the file the program's config names:
        // MEF builds it from the program's parts in a domain that reads Solrotec.LossReserving.UI.exe.config.
        [Fact]
        public void SdkIsCreatedWithADataServerLicence()
        {
            var dir = Path.GetDirectoryName(typeof(BootstrapperTests).Assembly.Location);
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup
            {
                ApplicationBase = dir,
                ConfigurationFile = Path.Combine(dir, "Solrotec.LossReserving.UI.exe.config")
            });
            try
            {
                domain.DoCallBack(CreateSdkWithDataServerLicence);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void CreateSdkWithDataServerLicence()
        {
            LicenseService.DataServerOverride = "http://127.0.0.1:1/api";
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(ZentaBex.DesktopIntegration.WebApi.Sdk.Module).Assembly),
                                               new AssemblyCatalog(typeof(Solrotec.Data.Net.Module).Assembly), new TypeCatalog(typeof(LicenseService)));
            var sdk = new CompositionContainer(catalog).GetExportedValue<ZentaBex.DesktopIntegration.WebApi.Sdk.IZentaBexSdk>();

            Assert.ThrowsAny<ArgumentException>(() => sdk.GetCurrentUser().GetAwaiter().GetResult());
            using (var log = new StreamReader(new FileStream(Path.Combine(Utilities.ConfigurationDir, "ZentaBexSdk.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("GetCurrentUser", log.ReadToEnd());
        }

        // SysCharts.dat gives a triangle its column-chart series, a table its comparison set (both
        // ways for a single comparison), and an LDF without a set of its own its factor's set.
        [Fact]
        public void ChartDefaultsComeFromSysCharts()
        {
            var options = _bootstrapper.Composed.GetExportedValue<IChartDefaultOptionsProvider>();

            Assert.Equal("Column", options.Get("Column", new CatalogItemReference(1005, "Paid", "P", DataObjectType.Triangle)).Single().ChartType);
            Assert.Null(options.Get("Column", new CatalogItemReference(1005, "Paid", "P", DataObjectType.Method)));
            Assert.Equal(new[] { 1006, 1007 }, options.GetComparisonSet(new CatalogItemReference(1005, "Paid", "P", DataObjectType.Triangle)));
            Assert.Equal(new[] { 12 }, options.GetComparisonSet(new CatalogItemReference(13, "B", "B", DataObjectType.Triangle)));
            Assert.Equal(new[] { 13 }, options.GetComparisonSet(new CatalogItemReference(5012, "LDF", "LDF", DataObjectType.Exhibit)));
            Assert.Null(options.GetComparisonSet(new CatalogItemReference(6012, "M", "M", DataObjectType.Method)));
        }
    }
}
