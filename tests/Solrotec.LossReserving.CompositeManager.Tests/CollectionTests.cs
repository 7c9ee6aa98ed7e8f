using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Belnevan.Client.Common;
using Prism.Events;
using Solrotec.LossReserving.CompositeManager;
using Solrotec.LossReserving.CompositeManager.Common;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.CompositesViewModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Xunit;

// The collections live in the static ObjectManager: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solrotec.LossReserving.CompositeManager.Tests
{
    /// <summary>
    /// The collection jobs of 023 that run without WPF. CompositeManager itself implements
    /// ICompositeManager, whose members name WPF controls, so Mono cannot load it: the windows,
    /// cells, preview and the manager's own members are checked only by the build. The editor
    /// (031 CompositeEditorVM) needs WindowsBase's CollectionChangedEventManager, which Mono lacks,
    /// so the tests call the ICompositeList the manager hands it.
    /// </summary>
    public class CollectionTests : IDisposable
    {
        // What the project holds: its user collections and the system library, each registered
        // with the ObjectManager under its export id (Composite_Views / System_Composite_Views).
        private readonly CompositeVMData user = new CompositeVMData(false);
        private readonly CompositeVMData system = new CompositeVMData(true);

        public void Dispose()
        {
            ObjectManager.Instance.UnRegister(user);
            ObjectManager.Instance.UnRegister(system);
        }

        private static CompositeElement Element(int row, int column, int rpid, string name) =>
            new CompositeElement { Row = row, Column = column, RowSpan = 1, ColSpan = 1, Token = new RPToken(rpid, name) };

        [Fact]
        public void Collections_list_user_then_system_and_a_copy_or_new_collection_joins_the_user_ones()
        {
            var mine = user.Create("Mine", "", 2, 2, new List<CompositeElement> { Element(0, 0, 5, "Paid") });
            system.AllComposites.Add(new Composite("Library", 7, "") { Rows = 1, Cols = 2 });
            var collections = new CompositeVM();

            Assert.Equal(new[] { "Mine", "Library" }, collections.AllComposites.Select(c => c.Name));
            Assert.Equal("Library", collections.FindCompositeView(7).Name);
            Assert.Null(collections.FindCompositeView(99));

            var copyId = collections.CopyCollection("My library", 7);
            var created = collections.Create("New", "", 3, 3, new List<CompositeElement>());

            Assert.NotEqual(0, copyId);
            Assert.DoesNotContain(copyId, new[] { 7, mine.CompositeID });
            Assert.Equal(new[] { "Mine", "My library", "New" }, user.AllComposites.Select(c => c.Name));
            Assert.Equal(new[] { "Mine", "My library", "New", "Library" }, collections.AllComposites.Select(c => c.Name));
            Assert.Equal(1, collections.CompositeAlreadyExists(collections.FindCompositeView(copyId)));
            Assert.Same(created, collections.FindCompositeView(created.CompositeID));
            Assert.Equal(0, collections.CopyCollection("nothing", 99));
        }

        [Fact]
        public void A_new_collection_from_the_editor_is_stored_and_registered_in_its_catalog_folder()
        {
            // What the editor's save calls (CompositeEditorVM itself needs WindowsBase's
            // CollectionChangedEventManager, which Mono lacks).
            var collections = new CompositeVM();
            var folder = new NavNodeElement().CreateFolder(null, "Reserves");
            var taken = collections.Create("Taken", "", 1, 1, new List<CompositeElement> { Element(0, 0, 3, "Paid") });
            folder.CreateCollection(taken.Id, "Taken");
            var list = NewList(collections, folder, null);

            Assert.Same(taken, list.Find("Taken"));
            Assert.Null(list.Find("Paid and incurred"));

            var saved = list.Create("Paid and incurred", "", 2, 3, new List<CompositeElement> { Element(1, 2, 11, "Incurred") });

            Assert.Same(saved, collections.FindCompositeView(saved.CompositeID));
            Assert.Equal((2, 3), (saved.Rows, saved.Cols));
            Assert.Equal((1, 2, 11), saved.Composites.Select(c => (c.Row, c.Column, c.Token.Id)).Single());
            Assert.Equal("Paid and incurred", folder.GetCollection(saved.Id).Name);
            Assert.Same(saved, list.Find("Paid and incurred"));

            // The node made on save is the one a later rename in the same editor renames.
            list.Rename("Renamed");
            Assert.Equal("Renamed", folder.GetCollection(saved.Id).Name);
        }

        [Fact]
        public void Without_a_catalog_folder_no_collection_is_created()
        {
            var list = NewList(new CompositeVM(), null, null);

            Assert.Null(list.Create("Loose", "", 1, 1, new List<CompositeElement>()));
            Assert.Null(list.Find("Loose"));
            Assert.Empty(user.AllComposites);
        }

        [Theory]
        [InlineData(new string[0], 20)]
        [InlineData(new[] { "Paid", null }, 20)]
        [InlineData(new[] { "Paid", "A name of exactly thirty chars" }, 30)]
        public void Preview_name_column_fits_the_longest_name_and_at_least_twenty_characters(string[] names, int characters)
        {
            var elements = new System.Collections.ObjectModel.ObservableCollection<CompositeElement>(
                names.Select((n, i) => Element(0, i, i + 1, n)));

            Assert.Equal(6.05 * characters, CommonCode.ReturnPixels(elements, CommonCode.NameTypes.CvmComponent), 6);
        }

        [Fact]
        public void The_program_catalog_finds_the_manager_as_the_ICompositeManager_export_built_with_the_event_aggregator()
        {
            var type = typeof(CompositeManager);

            Assert.Equal(typeof(ICompositeManager), type.GetCustomAttribute<ExportAttribute>().ContractType);
            var constructor = type.GetConstructors().Single(c => c.IsDefined(typeof(ImportingConstructorAttribute)));
            Assert.Equal(new[] { typeof(IEventAggregator) }, constructor.GetParameters().Select(p => p.ParameterType));
        }

        /// <summary>
        /// The ICompositeList that CompositeManager hands each editor (its private CompositeListImpl),
        /// made as LaunchCompositeEditor / LaunchCompositeEditorNew make it.
        /// </summary>
        private static ICompositeList NewList(CompositeVM storage, ICollectionsFolder folder, ICompositeViewReference node) =>
            (ICompositeList)Activator.CreateInstance(typeof(CompositeManager).GetNestedType("CompositeListImpl", BindingFlags.NonPublic),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { storage, folder, node }, null);
    }
}
