/*
 * Tests MEF composition of the Prism module and view factories. Solrotec.Prism.Module, exported as
 * IModule, registers each [ViewExport] type with the region view registry under its RegionName.
 * [ViewFactoryExport] metadata lets an importer choose an IViewFactory by name. A small
 * ServiceLocator over the CompositionContainer lets RegionViewRegistry get view instances from the
 * container.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommonServiceLocator;
using Prism.Modularity;
using Prism.Regions;
using Solrotec.Prism;
using Solrotec.Prism.Interfaces;
using Xunit;

namespace Solrotec.ReservePro.Navigation.Tests
{
    public class ViewExportTests
    {
        /// <summary>
        /// The Shared policy gives one BarView instance from the container, which is why regions
        /// opened before and after the module ran hold the same object.
        /// </summary>
        [ViewExport(RegionName = "NavigationBarX")]
        [PartCreationPolicy(CreationPolicy.Shared)]
        public class BarView
        {
        }

        [ViewExport(RegionName = "TestRegion")]
        public class OtherView
        {
        }

        [Export(typeof(IViewFactory))]
        [ViewFactoryExport("CollectionLibrary")]
        public class LibraryFactory : IViewFactory
        {
            public object CreateView() => new BarView();
        }

        [Export(typeof(IViewFactory))]
        [ViewFactoryExport("Other")]
        public class OtherFactory : IViewFactory
        {
            public object CreateView() => new OtherView();
        }

        [Export]
        public class Host
        {
            [ImportMany]
            public Lazy<IViewFactory, IViewFactoryRegistration>[] RegisteredViewFactories { get; set; }
        }

        private class Locator : ServiceLocatorImplBase
        {
            private readonly CompositionContainer _container;
            public Locator(CompositionContainer container) { _container = container; }
            /// <summary>
            /// Takes the first export under the key or the type's contract name; First throws if
            /// nothing is exported.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key) =>
                _container.GetExports(serviceType, null, key ?? AttributedModelServices.GetContractName(serviceType)).First().Value;
            protected override System.Collections.Generic.IEnumerable<object> DoGetAllInstances(Type serviceType) =>
                _container.GetExports(serviceType, null, AttributedModelServices.GetContractName(serviceType)).Select(e => e.Value);
        }

        // The module, found as an IModule export, hands each [ViewExport] view to the region it
        // names, also to a region created after it ran.
        [Fact]
        public void ModuleShowsExportedViewsInTheirRegions()
        {
            // The catalogue holds only the module and the two views, so Single finds exactly that
            // one IModule.
            var container = new CompositionContainer(new TypeCatalog(typeof(Solrotec.Prism.Module), typeof(BarView), typeof(OtherView)));
            var registry = new RegionViewRegistry(new Locator(container));
            // The registry is added to the container so the module can import it.
            container.ComposeExportedValue<IRegionViewRegistry>(registry);

            // This region exists before Initialize, and the one below is created after it; both
            // must receive the view.
            var early = NewRegion("NavigationBarX", registry);
            container.GetExportedValues<IModule>().Single().Initialize();
            var late = NewRegion("NavigationBarX", registry);
            var other = NewRegion("TestRegion", registry);

            Assert.IsType<BarView>(early.Views.Single());
            Assert.Same(early.Views.Single(), late.Views.Single());
            Assert.IsType<OtherView>(other.Views.Single());
        }

        // The Shell picks the Collection Library's factory by the ViewName metadata.
        [Fact]
        public void ViewFactoriesAreFoundByViewName()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(LibraryFactory), typeof(OtherFactory), typeof(Host)));
            var host = container.GetExportedValue<Host>();

            // ViewName is read from the ViewFactoryExport metadata without creating either
            // factory; only the chosen one is created by Value.
            var view = host.RegisteredViewFactories.Where(r => r.Metadata.ViewName == "CollectionLibrary").Single().Value.CreateView();

            Assert.Equal(2, host.RegisteredViewFactories.Length);
            Assert.IsType<BarView>(view);
        }

        private static IRegion NewRegion(string name, IRegionViewRegistry registry)
        {
            var region = new Region { Name = name };
            // The behaviour, keyed by its BehaviorKey, fills the region from the registry for its
            // name.
            region.Behaviors.Add(AutoPopulateRegionBehavior.BehaviorKey, new AutoPopulateRegionBehavior(registry));
            return region;
        }
    }
}
