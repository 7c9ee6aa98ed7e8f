/*
 * Checks the collections navigation tree: a project tree written to a project file and read back
 * as the system library, a project started from a clone of that library, name filtering over
 * folders, lookups by id and name, license filtering in the folder view, and which tree commands
 * are enabled for project, linked and library nodes. Each test that builds a NavigationVM removes
 * it from ObjectManager.Instance in a finally block, so it leaves that shared object even when an
 * assertion throws. The last test shows that the copy and new commands depend on such a registered
 * project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Newtonsoft.Json.Serialization;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.Service;
using Xunit;
using ItemType = Solrotec.LossReserving.UI.ViewModel.VM.NavNodeElement.ItemType;
using NavigationVM = Solrotec.LossReserving.UI.ViewModel.VM.Navigation;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Area B: the collections tree as the project file, the system library and the folder view
    /// use it.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// Lists every node below node, not node itself, depth first with each child before its own
        /// subtree; for root, then Reserves holding My view and Paid view, it yields Reserves, My
        /// view, Paid view.
        /// </summary>
        private static IEnumerable<NavNodeElement> Descendants(NavNodeElement node) =>
            node.Children.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        [Fact]
        public void CollectionsTreeRoundTripsThroughTheFileAndAProjectStartsFromACopyOfTheSystemLibrary()
        {
            var project = new NavigationVM();
            // The instance built with true is the one the read below fills, although it is never
            // handed to the file object that reads.
            var system = new NavigationVM(true);
            try
            {
                // The result is cast to reach LicenseContext; a folder is accepted with a null id.
                var folder = (NavNodeElement)project.NavigationRoot.CreateFolder(null, "Reserves");
                folder.LicenseContext = "Stochastic";
                // Collections take their id as text while system links take an int; both read back
                // as numeric ids, -3 and 12, with only the link flagged IsSystemLink.
                folder.CreateCollection("-3", "My view");
                folder.CreateSystemLink(12, "Paid view");

                var file = new NovusFileImpl("p");
                project.Serialize(file);
                system.Serialize(file);
                var saved = new MemoryStream();
                file.WriteAll(saved);

                // The system tree is not written; the project tree's root is the first element,
                // with the properties the "save as system library" command edits.
                var doc = XDocument.Parse(System.Text.Encoding.UTF8.GetString(saved.ToArray()).TrimStart('\uFEFF'));
                // Single demands exactly one DataObject element; its first child is the root node,
                // whose property elements each carry a Name attribute.
                var dataObject = doc.Root.Elements("DataObject").Single();
                var names = dataObject.Elements().First().Elements().Select(e => (string)e.Attribute("Name")).ToList();
                // Passes when the five required names all occur among the written ones, so further
                // properties are allowed; Child_0 is expected because the root has one child.
                Assert.Subset(new HashSet<string>(names), new HashSet<string> { "IsSystemLink", "IsSelected", "IsExpanded", "NumberChildren", "Child_0" });

                // Read back as the system library.
                dataObject.Attribute("eDataObjectType").Value = "SystemNavigation";
                var library = new MemoryStream();
                doc.Save(library);
                // A new file object reads the edited document; the renamed type attribute is what
                // makes the data land in the system instance's tree.
                new NovusFileImpl(new DefaultContractResolver(), true).ReadAll(library, null);

                // The read restores exactly one top-level node, and its Parent points back at the
                // system root.
                var loaded = system.NavigationRoot.Children.Single();
                Assert.Same(system.NavigationRoot, loaded.Parent);
                // A folder comes back with node type RiskSegmentTree and keeps its name and
                // license context.
                Assert.Equal(("Reserves", ItemType.RiskSegmentTree, "Stochastic"), (loaded.Name, loaded.NodeType, loaded.LicenseContext));
                Assert.Equal(new[] { ("My view", -3, false), ("Paid view", 12, true) },
                    loaded.Children.Select(c => (c.Name, c.Id, c.IsSystemLink)));
                // A plain collection and a system link both read back as COLLECTION nodes.
                Assert.All(loaded.Children, c => Assert.Equal(ItemType.COLLECTION, c.NodeType));
                // Every node read into the library, down to the leaves, is marked IsSystemNode.
                Assert.All(Descendants(system.NavigationRoot), n => Assert.True(n.IsSystemNode));

                // A project starts from a copy: its own nodes, each linking to the library.
                project.Initialize(system.NavigationRoot.Clone());
                var copy = project.NavigationRoot.Children.Single();
                // The clone is a separate object, re-parented to the project root, with the same
                // child ids in the same order.
                Assert.NotSame(loaded, copy);
                Assert.Same(project.NavigationRoot, copy.Parent);
                Assert.Equal(loaded.Children.Select(c => c.Id), copy.Children.Select(c => c.Id));
                // No node of the copy is a system node, while each is flagged
                // IsSystemCollectionNode instead.
                Assert.All(Descendants(project.NavigationRoot), n => Assert.False(n.IsSystemNode));
                Assert.All(Descendants(project.NavigationRoot), n => Assert.True(n.IsSystemCollectionNode));
                // Cloning leaves the library's own children attached to the library folder.
                Assert.Same(loaded, loaded.Children[0].Parent);
            }
            finally
            {
                ObjectManager.Instance.UnRegister(project);
                ObjectManager.Instance.UnRegister(system);
            }
        }

        [Fact]
        public void FilterShowsMatchingCollectionsAndTheFoldersHoldingThem()
        {
            var root = new NavNodeElement();
            var paid = (NavNodeElement)root.CreateFolder(null, "Paid");
            paid.CreateCollection("1", "Paid triangles");
            paid.CreateCollection("2", "Ultimates");
            var incurred = (NavNodeElement)root.CreateFolder(null, "Incurred");
            incurred.CreateCollection("3", "Incurred ultimates");
            root.CreateFolder(null, "Empty");

            // ULTIMATE finds Ultimates and Incurred ultimates, so matching ignores case; a folder
            // shows only while it holds a match, which hides Empty and the Paid triangles
            // collection.
            root.SetFilter("ULTIMATE");
            Assert.Equal(new[] { "Paid", "Incurred" }, root.VisibleChildren.Select(n => n.Name));
            Assert.Equal(new[] { "Ultimates" }, paid.VisibleChildren.Select(n => n.Name));
            // Here the two matches and the two visible folders both give 2; ShowCounter is on
            // while something matches.
            Assert.Equal(2, root.ChildrenCount);
            Assert.True(root.ShowCounter);

            root.SetFilter("nothing");
            Assert.Empty(root.VisibleChildren);
            Assert.False(root.ShowCounter);

            // Clearing at the root also resets Paid's children, as setting the filter there
            // reached them too; the counter stays off without a filter.
            root.ClearFilter();
            Assert.Equal(3, root.VisibleChildren.Count());
            Assert.Equal(2, paid.VisibleChildren.Count());
            Assert.False(root.ShowCounter);
        }

        [Fact]
        public void FoldersAndCollectionsAreFoundAsTemplatesAndTheCompositeEditorLookThemUp()
        {
            ICollectionsFolder root = new NavNodeElement();
            var folder = root.CreateFolder("7", "Paid");
            var collection = folder.CreateCollection("-4", "Triangles");
            folder.CreateFolder(null, "Sub");

            // A folder given an id is found by it from the root.
            Assert.Same(folder, root.GetFolder("7"));
            // Folders lists only subfolders, not the Triangles collection.
            Assert.Equal(new[] { "Sub" }, folder.Folders.Select(f => f.Name));
            Assert.Same(collection, folder.FindCollectionByName("Triangles"));
            Assert.Same(collection, folder.GetCollection("-4"));
            // GetCollection matches collections only, so the folder's own id 7 gives null.
            Assert.Null(folder.GetCollection("7"));
            Assert.True(collection.IsLeaf);
            Assert.False(folder.IsLeaf);

            // Lookup by name uses the current name, so the old one finds nothing after a rename.
            collection.Name = "Renamed";
            Assert.Null(folder.FindCollectionByName("Triangles"));

            folder.ClearContent();
            Assert.Empty(folder.ChildNodes);
        }

        [Fact]
        public void FolderViewShowsOnlyLicensedOrUnrestrictedNodes()
        {
            // RefusingLicence answers false to every license check; the navigation service and
            // shell do nothing.
            var viewModel = new FolderCollectionViewModel(new NoNavigation(), new Shell(), new RefusingLicence(), null);
            var root = new NavNodeElement();
            root.CreateFolder(null, "Everyone");
            ((NavNodeElement)root.CreateFolder(null, "Stochastic only")).LicenseContext = "Stochastic";

            // Setting SourceData rebuilds Items from the root's children: a node with no license
            // context is shown, one whose context is not licensed is dropped.
            viewModel.SourceData = root;
            Assert.Equal(new[] { "Everyone" }, viewModel.Items.Select(n => n.Name));

            // A null source empties the list instead of failing.
            viewModel.SourceData = null;
            Assert.Empty(viewModel.Items);
        }

        [Fact]
        public void TreeMenusOpenCollectionsEditOnlyTheProjectsOwnAndListNewOnesAtTheTop()
        {
            var viewModel = new FolderCollectionViewModel(new NoNavigation(), new Shell(), null, null);
            // A library collection made directly, marked as a system node without being in any
            // tree.
            var library = new NavNodeElement { Name = "Paid view", Id = 12, NodeType = ItemType.COLLECTION, IsSystemNode = true };
            var project = new NavigationVM();
            try
            {
                var folder = (NavNodeElement)project.NavigationRoot.CreateFolder(null, "Reserves");
                var mine = (NavNodeElement)folder.CreateCollection("-3", "Mine");
                var link = (NavNodeElement)folder.CreateSystemLink(12, "Paid view");

                Assert.True(viewModel.OpenCollectionCommand.CanExecute(library));
                Assert.False(viewModel.OpenCollectionCommand.CanExecute(folder));
                // Edit is allowed only for the project's own collection, not for a link to the
                // library or a library node.
                Assert.Equal(new[] { true, false, false }, new[] { mine, link, library }.Select(viewModel.EditCollectionCommand.CanExecute));
                Assert.True(viewModel.CopyCollectionCommand.CanExecute(library));
                Assert.True(viewModel.NewCollectionCommand.CanExecute(library));

                // A collection made or copied at the top of the shown tree joins its list.
                viewModel.SourceData = project.NavigationRoot;
                // A collection created at the root after SourceData was set shows up in Items,
                // after the existing folder.
                project.NavigationRoot.CreateCollection("-4", "Copy of Paid view");
                Assert.Equal(new[] { "Reserves", "Copy of Paid view" }, viewModel.Items.Select(n => n.Name));
            }
            finally
            {
                ObjectManager.Instance.UnRegister(project);
            }

            // Without a project, nothing of the library can be copied or made.
            Assert.False(viewModel.CopyCollectionCommand.CanExecute(library));
            // Both become false once the project is unregistered from ObjectManager, though the
            // node itself is unchanged.
            Assert.False(viewModel.NewCollectionCommand.CanExecute(library));
        }

        /// <summary>
        /// Navigation service that returns an empty tree, does nothing on refresh and ignores
        /// handlers, so TreeChanged is never raised.
        /// </summary>
        private class NoNavigation : INavigationService
        {
            public event EventHandler TreeChanged { add { } remove { } }
            public IReadOnlyList<INavigationElement> GetNavigationTree(string navObjectType) => new INavigationElement[0];
            public void RefreshNavigationTree(INavigationSource obj) { }
        }

        private class Shell : IShellVM
        {
            public bool IsPreviewPaneCollapsed { get; set; }
        }

        /// <summary>
        /// License service that refuses every check, returns null values and ignores updates;
        /// PropertyChanged handlers are dropped.
        /// </summary>
        private class RefusingLicence : ILicenseService
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public bool IsDeterministicEnabled => false;
            public bool IsStochasticEnabled => false;
            public bool IsLicensed(string licenseContext) => false;
            public string GetValue(string licenseContext) => null;
            public bool HasAnalysisServiceLicense() => false;
            public bool HasTodLicense() => false;
            public void UpdateCertificate(global::LicenseManager.IAriusCertificate certificate) { }
            public void Refresh() { }
        }
    }
}
