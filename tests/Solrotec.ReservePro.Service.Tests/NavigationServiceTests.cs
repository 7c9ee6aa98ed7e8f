/*
 * Checks NavigationService, which builds a navigation tree for each type name from a catalogue
 * root. The catalogue arrives through NavigationSourceChangedEvent on a Prism EventAggregator;
 * when none has arrived, the service falls back to the engine's own catalogue. The tests cover
 * renaming and flattening of sections, rejection of invalid catalogues, and rebuilding on refresh
 * with nodes kept by id. They also compose the modules and services through MEF.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Events;
using Belnevan.Client.Common.Interfaces;
using Prirebex.Model;
using Prism.Events;
using Prism.Modularity;
using Solrotec.ReservePro.Service;
using Solrotec.ReservePro.Service.Domain;
using Xunit;

namespace Solrotec.ReservePro.Service.Tests
{
    // One class: NavigationService keeps its section and Results nodes in static fields, so these
    // tests must not run in parallel.
    public class NavigationServiceTests
    {
        /// <summary>
        /// Root is a settable field, so a test can swap the catalogue and then call refresh with
        /// the same source.
        /// </summary>
        private class Source : INavigationSource
        {
            public CatalogItem Root;
            public CatalogItem GetCatalogRoot() => Root;
        }

        private static CatalogItem Item(int id, string name, params CatalogItem[] children)
        {
            // Leaves are typed as inputs and folders as DO_NONE, so a node's type follows from
            // whether it has children.
            var item = new CatalogItem(id, name, children.Length == 0 ? DataObjectType.Input : DataObjectType.DO_NONE);
            foreach (var child in children)
                item.AddChild(child);
            return item;
        }

        /// <summary>
        /// The defaults give a valid catalogue. Renaming Method Data or reusing an id such as 1101
        /// for Tail makes it invalid.
        /// </summary>
        private static CatalogItem Catalogue(string methodData = "Method Data", int tailId = 1201) =>
            Item(0, "Root",
                Item(1000, "Inputs",
                    Item(1300, "Premiums", Item(1301, "Earned Premium")),
                    Item(1100, "Input Triangles", Item(1101, "Paid Losses")),
                    Item(1200, methodData, Item(1210, "Factors", Item(1212, "Trend"), Item(1211, "LDF")), Item(tailId, "Tail"))),
                Item(5000, "Exhibits", Item(5100, "Premiums", Item(5101, "Premium Exhibit")), Item(5200, "Losses", Item(5201, "Loss Exhibit"))),
                Item(6000, "Methods", Item(6100, "Premiums", Item(6101, "Premium Method"))),
                Item(7000, "Reports", Item(7100, "Premiums", Item(7101, "Premium Report"))),
                Item(8000, "Graphs", Item(8100, "Graph A")),
                Item(9000, "Ultimates", Item(9200, "Best Estimate"), Item(9100, "Ultimate Group", Item(9101, "Selected Ultimate"))));

        private static string Names(IEnumerable<INavigationElement> nodes) => string.Join("|", nodes.Select(n => n.Name));

        private static (NavigationService, EventAggregator) Publish(Source source)
        {
            var events = new EventAggregator();
            // The service is built before the event is published, so it is already subscribed when
            // the source is delivered.
            var service = new NavigationService(events);
            events.GetEvent<NavigationSourceChangedEvent>().Publish(source);
            return (service, events);
        }

        [Theory]
        [InlineData("Data", "Inputs|Assumptions|Results|Premiums")]
        [InlineData("Inputs", "Inputs|Assumptions|Results|Premiums")]
        [InlineData("Exhibits", "Losses|Premiums and Exposures")]
        [InlineData("Methods", "Premiums and Exposures")]
        [InlineData("Reports", "Premiums and Exposures")]
        [InlineData("Ultimates", "Best Estimate|Ultimate Group")]
        [InlineData("Graphs", "Graph A")]
        [InlineData("Other", "")]
        public void TreeOfEachType_IsBuiltFromTheCatalogueTheEventDelivers(string type, string topLevel)
        {
            var (service, _) = Publish(new Source { Root = Catalogue() });

            Assert.Equal(topLevel, Names(service.GetNavigationTree(type)));
        }

        [Fact]
        public void FirstUseWithoutSource_LoadsTheEngineCatalogue()
        {
            var service = new NavigationService(new EventAggregator());

            // A new engine project has its data folders and the (empty) user-defined one.
            Assert.Equal("Inputs|Assumptions|Results|User Defined", Names(service.GetNavigationTree("Data")));
        }

        [Fact]
        public void DataTree_FlattensAssumptionsAndResultsAndKeepsParents()
        {
            var (service, _) = Publish(new Source { Root = Catalogue() });
            var data = service.GetNavigationTree("Data").Cast<NavigationTree>().ToList();

            // Method Data's nested Factors folder is flattened into Assumptions. Its entries come
            // out in name order: Trend, LDF and then Tail become LDF, Tail, Trend.
            Assert.Equal("LDF|Tail|Trend", Names(data[1].ChildNodes));
            Assert.True(data[1].ChildNodes.All(n => n.IsLeaf));
            // Results come from the Ultimates section, with Selected Ultimate lifted out of its
            // Ultimate Group.
            Assert.Equal("Best Estimate|Selected Ultimate", Names(data[2].ChildNodes));
            // The node sits directly under Inputs, yet its path still names both folders it came
            // from.
            Assert.Equal("Inputs/Inputs/Paid Losses", data[0].ChildNodes.Single().Path);
            Assert.Equal("Earned Premium", Names(data[3].LeafNodes));
        }

        [Theory]
        [InlineData("Method Data", 1101)] // the same id twice in the catalogue
        [InlineData("Assumption Tables", 1201)] // no node becomes Assumptions
        public void InvalidCatalogue_IsRefused(string methodData, int tailId)
        {
            var ex = Assert.Throws<InvalidOperationException>(() => Publish(new Source { Root = Catalogue(methodData, tailId) }));
            // The message is only fixed for the duplicate case; the missing-Assumptions case is
            // checked by its exception type alone.
            if (tailId == 1101)
                Assert.Equal("Duplicate id in XEngine catalog 1101", ex.Message);
        }

        [Fact]
        public void RefreshNavigationTree_RebuildsFromTheSourceAndKeepsNodesById()
        {
            var source = new Source { Root = Catalogue() };
            var (service, _) = Publish(source);
            // This is the node with id 5200, named Losses in the first catalogue.
            var losses = service.GetNavigationTree("Exhibits")[0];
            var changes = 0;
            service.TreeChanged += (s, e) => changes++;

            // The new catalogue renames 5200 to Claims and replaces 5100 with a new Premiums
            // folder, 5300.
            source.Root = Item(0, "Root", Item(5000, "Exhibits", Item(5200, "Claims", Item(5201, "Loss Exhibit")), Item(5300, "Premiums", Item(5301, "New Exhibit"))));
            service.RefreshNavigationTree(source);

            var exhibits = service.GetNavigationTree("Exhibits");
            Assert.Equal("Claims|Premiums and Exposures", Names(exhibits));
            // The node for id 5200 is reused, not rebuilt, even though its name changed from
            // Losses to Claims.
            Assert.Same(losses, exhibits[0]);
            // A refresh raises TreeChanged once for the whole rebuild.
            Assert.Equal(1, changes);

            // A null source clears the trees and does not fall back to the engine catalogue.
            service.RefreshNavigationTree(null);
            Assert.Empty(service.GetNavigationTree("Exhibits"));
        }

        [Fact]
        public void ModulesAndServices_AreComposedFromTheirAssemblies()
        {
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(Solrotec.ReservePro.Service.Module).Assembly),
                new AssemblyCatalog(typeof(Solrotec.LossReserving.Services.Module).Assembly));
            using (var container = new CompositionContainer(catalog))
            {
                var events = new EventAggregator();
                // The aggregator is exported by hand, so parts that take an IEventAggregator can
                // be composed.
                container.ComposeExportedValue<IEventAggregator>(events);

                var modules = container.GetExports<IModule, IDictionary<string, object>>().ToList();
                // Each module is found through its ModuleName metadata; the names are sorted so
                // export order does not matter.
                Assert.Equal(new[] { "Solrotec.LossReserving.Services.Module", "Solrotec.ReservePro.Service.Module" },
                    modules.Select(m => (string)m.Metadata["ModuleName"]).OrderBy(n => n));
                modules.ForEach(m => m.Value.Initialize());

                var service = container.GetExportedValue<INavigationService>();
                // Two requests return the same instance, so the navigation service is shared
                // across the container.
                Assert.Same(service, container.GetExportedValue<INavigationService>());
                // The event is published on the same aggregator the container was given, which is
                // how the composed service receives this catalogue.
                events.GetEvent<NavigationSourceChangedEvent>().Publish(new Source { Root = Catalogue() });
                Assert.Equal("Graph A", Names(service.GetNavigationTree("Graphs")));
                Assert.NotNull(container.GetExportedValue<IDomainService>());
            }
        }
    }
}
