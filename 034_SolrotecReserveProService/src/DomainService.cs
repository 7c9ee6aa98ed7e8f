/*
 * Supplies a fixed three-level menu, registers a Prism MEF module whose initialization does
 * nothing, and builds navigation trees, one per section, from a catalog. NavigationService
 * rebuilds its section lists when a NavigationSourceChangedEvent arrives or RefreshNavigationTree
 * is called. NodeProvider reuses node objects by id across reloads, so existing references keep
 * their identity. After renaming and restructuring some sections, it raises TreeChanged.
 * GetNavigationTree loads from Services.XEngine.GetCatalog() on first use and returns a fresh list
 * for the section named. UiAsynchUtil runs a function on a new thread and posts its result to the
 * calling thread's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mef;
using System.ComponentModel.Composition;
using Prism.Mef.Modularity;
using Prism.Modularity;
using Prism.Events;
using Solrotec.ReservePro.Service.Domain;
using Solrotec.ReservePro.Services;
using System.Windows.Threading;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Events;
using Belnevan.Client.Common.Interfaces;
using Prirebex.Model;

namespace Solrotec.ReservePro.Service
{
    /// <summary>
    /// A single shared instance is exported, but its only method builds its result anew on each
    /// call, so callers never share list objects.
    /// </summary>
    [Export(typeof(IDomainService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DomainService : IDomainService
    {
        /// <summary>
        /// Builds 3 top-level items, each with 3 second-level items, each with 3 third-level items,
        /// giving 27 leaves in all; the text is fixed and nothing is read from a source.
        /// </summary>
        public IList<Level1_MenuItem> GetMenuList()
        {
            return new List<Level1_MenuItem> {
                new Level1_MenuItem {
                    Level1_Name = "1 Name",                    Level1_Desc = "1 Desc",
                    Children = new List<Level2_MenuItem>    {
                        new Level2_MenuItem {
                            Level2_Name = "1.1 Name",                            Level2_Desc = "1.1 Desc",
                            Children = new List<Level3_MenuItem>           {
                                new Level3_MenuItem {Level3_Desc = "1.1.1 Name",Level3_Name = "1.1.1 Desc"},
                                new Level3_MenuItem {Level3_Desc = "1.1.2 Name",Level3_Name = "1.1.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "1.1.2 Name",Level3_Name = "1.1.2 Desc"}                            }
                        },
                        new Level2_MenuItem
                        {
                            Level2_Name = "1.2 Name",                            Level2_Desc = "1.2 Desc",
                            Children = new List<Level3_MenuItem>            {
                                new Level3_MenuItem     {Level3_Desc = "1.2.1 Name",Level3_Name = "1.2.1 Desc"},
                                new Level3_MenuItem     {Level3_Desc = "1.2.2 Name",Level3_Name = "1.2.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "1.2.2 Name",Level3_Name = "1.2.2 Desc"}
                            }
                        },
                        new Level2_MenuItem
                        {
                            Level2_Name = "1.3 Name", Level2_Desc = "1.3 Desc",
                            Children = new List<Level3_MenuItem>                            {
                                new Level3_MenuItem
                                 {Level3_Desc = "1.3.1 Name", Level3_Name = "1.3.1 Desc"},
                                new Level3_MenuItem {Level3_Desc = "1.3.2 Name",Level3_Name = "1.3.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "1.3.2 Name",Level3_Name = "1.3.2 Desc"}                            }
                        }
                    }
                },
                new Level1_MenuItem
                {
                    Level1_Name = "2 Name",                    Level1_Desc = "2 Desc",
                    Children = new List<Level2_MenuItem>
                    {
                        new Level2_MenuItem
                        {
                            Level2_Name = "2.1 Name",                            Level2_Desc = "2.1 Desc",
                            Children = new List<Level3_MenuItem>
                            {
                                new Level3_MenuItem {Level3_Desc = "2.1.1 Name",Level3_Name = "2.1.1 Desc"},
                                new Level3_MenuItem {Level3_Desc = "2.1.2 Name",Level3_Name = "2.1.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "2.1.2 Name",Level3_Name = "2.1.2 Desc"}                            }
                        },
                        new Level2_MenuItem
                        {
                            Level2_Name = "2.2 Name", Level2_Desc = "2.2 Desc",
                            Children = new List<Level3_MenuItem>
                            {
                                new Level3_MenuItem {Level3_Desc = "2.2.1 Name",Level3_Name = "2.2.1 Desc"},
                                new Level3_MenuItem {Level3_Desc = "2.2.2 Name",Level3_Name = "2.2.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "2.2.2 Name",Level3_Name = "2.2.2 Desc"}
                            }
                        },
                        new Level2_MenuItem
                        {
                            Level2_Name = "2.3 Name",
                            Level2_Desc = "2.3 Desc",
                            Children = new List<Level3_MenuItem>                            {
                                new Level3_MenuItem {Level3_Desc = "2.3.1 Name",Level3_Name = "2.3.1 Desc"},
                                new Level3_MenuItem {Level3_Desc = "2.3.2 Name",Level3_Name = "2.3.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "2.3.2 Name",Level3_Name = "2.3.2 Desc"}
                            }
                        }
                    }
                },
                new Level1_MenuItem
                {
                    Level1_Name = "3 Name", Level1_Desc = "3 Desc",
                    Children = new List<Level2_MenuItem>
                    {
                        new Level2_MenuItem
                        {Level2_Name = "3.1 Name", Level2_Desc = "3.1 Desc",
                            Children = new List<Level3_MenuItem>                            {
                                new Level3_MenuItem 
                                 {Level3_Desc = "3.1.1 Name", Level3_Name = "3.1.1 Desc"},
                                new Level3_MenuItem
                                 {Level3_Desc = "3.1.2 Name",Level3_Name = "3.1.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "3.1.2 Name",Level3_Name = "3.1.2 Desc"}                            }
                        },
                        new Level2_MenuItem {Level2_Name = "3.2 Name",Level2_Desc = "3.2 Desc",
                            Children = new List<Level3_MenuItem>                            {
                                new Level3_MenuItem {Level3_Desc = "3.2.1 Name",Level3_Name = "3.2.1 Desc"},
                                new Level3_MenuItem {Level3_Desc = "3.2.2 Name",Level3_Name = "3.2.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "3.2.2 Name",Level3_Name = "3.2.2 Desc"}                            }
                        },
                        new Level2_MenuItem   {Level2_Name = "3.3 Name", Level2_Desc = "3.3 Desc",
                            Children = new List<Level3_MenuItem>                {
                                new Level3_MenuItem
                                {Level3_Desc = "3.3.1 Name", Level3_Name = "3.3.1 Desc"}, 
                                new Level3_MenuItem {Level3_Desc = "3.3.2 Name",Level3_Name = "3.3.2 Desc"},
                                new Level3_MenuItem {Level3_Desc = "3.3.2 Name",Level3_Name = "3.3.2 Desc"}
                            }
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Initialize has an empty body, so loading this module does no setup work of its own.
    /// </summary>
    [ModuleExport("Solrotec.ReservePro.Service.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
        }
    }

    /// <summary>
    /// Shared creation policy means every importer receives the same instance, so the cached
    /// section lists and node map are common to all callers.
    /// </summary>
    [Export(typeof(INavigationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Builds the id-to-node map for a single catalog load, handing back the previous load's
        /// node object whenever an id reappears.
        /// </summary>
        private class NodeProvider
        {
            /// <summary>
            /// Nodes from the previous load, used only as a lookup source and never changed here.
            /// </summary>
            private readonly IDictionary<int, NavigationTree> oldNodes;
            /// <summary>
            /// Collects every node created or reused during this load; it becomes the service's map
            /// once the load ends.
            /// </summary>
            private readonly IDictionary<int, NavigationTree> newNodes;

            public NodeProvider(IDictionary<int, NavigationTree> oldNodes)
            {
                this.oldNodes = oldNodes;
                newNodes = new Dictionary<int, NavigationTree>();
            }

            /// <summary>
            /// Each id may be handed out only once per provider, so a single provider spans all
            /// sections of one load, and an id repeated anywhere in the catalog throws.
            /// </summary>
            private NavigationTree GetNode(int id, string name, NavigationTree parent, bool isLeaf)
            {
                if (newNodes.ContainsKey(id))
                {
                    throw new InvalidOperationException("Duplicate id in XEngine catalog " + id);
                }
                NavigationTree newOne;
                // A reused node keeps its other state, but its name, parent and leaf flag are
                // overwritten to match the new catalog.
                if (oldNodes.TryGetValue(id, out newOne))
                {
                    newOne.Name = name;
                    newOne.Parent = parent;
                    newOne.IsLeaf = isLeaf;
                }
                else
                {
                    newOne = new NavigationTree(id, name, parent, isLeaf);
                }
                newNodes.Add(id, newOne);
                return newOne;
            }

            /// <summary>
            /// Always passes isLeaf as false; GetNavigation sets the real leaf flag after it has
            /// built the node's children.
            /// </summary>
            public NavigationTree GetNode(int id, string name, NavigationTree parent)
            {
                return GetNode(id, name, parent, false);
            }

            /// <summary>
            /// Exposes the map from this load only, so ids absent from the new catalog are left out
            /// when LoadCatalog adopts it.
            /// </summary>
            public IDictionary<int, NavigationTree> Nodes => newNodes;
        }

        /// <summary>
        /// A zero-length array returned for unknown section names; because arrays report IsReadOnly
        /// through IList, the fix-up methods skip it.
        /// </summary>
        private static NavigationTree[] EmptyTree = new NavigationTree[0];

        private IList<NavigationTree> _inputs;
        private IList<NavigationTree> _exhibits;
        private IList<NavigationTree> _methods;
        private IList<NavigationTree> _reports;
        private IList<NavigationTree> _ultimates;
        private IList<NavigationTree> _graphs;
        private IDictionary<int, NavigationTree> _nodes;
        private IList<NavigationTree> _collections;
        /// <summary>
        /// The last navigation source seen; comparing against it decides whether cached nodes may
        /// be reused.
        /// </summary>
        private INavigationSource source;

        //this is the Results
        private static NavigationTree results = new NavigationTree(0, "Results", null);
        /// <summary>
        /// Section root nodes are static and become the Parent of each section's top-level entries;
        /// their ids match the cases in LoadCatalog.
        /// </summary>
        private static readonly NavigationTree inputNode = new NavigationTree(1000, "Inputs", null);
        private static readonly NavigationTree exhibitNode = new NavigationTree(5000, "Exhibits", null);
        private static readonly NavigationTree methodNode = new NavigationTree(6000, "Methods", null);
        private static readonly NavigationTree reportNode = new NavigationTree(7000, "Reports", null);
        private static readonly NavigationTree ultimateNode = new NavigationTree(9000, "Ultimates", null);
        private static readonly NavigationTree graphNode = new NavigationTree(8000, "Graphs", null);

        /// <summary>
        /// Subscribes for the lifetime of the service; nothing in the class unsubscribes.
        /// </summary>
        [ImportingConstructor]
        public NavigationService(IEventAggregator eventAggregator)
        {
            _nodes = new Dictionary<int, NavigationTree>();
            eventAggregator.GetEvent<NavigationSourceChangedEvent>().Subscribe(this.NavigationSourceChanged);
        }

        /// <summary>
        /// A different source discards the node cache, so nodes are reused only between loads of
        /// the same source. A null source empties every section instead of loading.
        /// </summary>
        private void InitSourceCatalog(INavigationSource navigationSource)
        {
            if (source != navigationSource)
            {
                _nodes = new Dictionary<int, NavigationTree>();
                source = navigationSource;
            }
            if (navigationSource != null)
            {
                LoadCatalog(navigationSource.GetCatalogRoot());
            }
            else
            {
                // Clearing does not raise TreeChanged, unlike a load.
                ClearCatalog();
            }
        }
        /// <summary>
        /// Event path and RefreshNavigationTree below both end in the same reload.
        /// </summary>
        private void NavigationSourceChanged(INavigationSource navigationSource)
        {
            InitSourceCatalog(navigationSource);
        }
        public void RefreshNavigationTree(INavigationSource obj)
        {
            InitSourceCatalog(obj);
        }
        public event EventHandler TreeChanged;
        /// <summary>
        /// Raised synchronously on the thread that performed the load, once all sections have been
        /// rebuilt and fixed up.
        /// </summary>
        private void FireTreeChangedEvent()
        {
            if (TreeChanged != null)
            {
                TreeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Locks on the instance, so only one thread at a time runs this method on a given service.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IReadOnlyList<INavigationElement> GetNavigationTree(string navObjectType)
        {
            IList<NavigationTree> tree = null;
            // A null exhibits list means no load has run yet; after any load it is at least an
            // empty list, and after ClearCatalog it is an empty array, so a cleared service does
            // not reload here.
            if (_exhibits == null)
            {
                LoadCatalog(Services.XEngine.GetCatalog());
            }
            if (_collections == null)
                _collections = new List<NavigationTree>();

            // "Data" and "Inputs" both select the inputs list; a null or unmatched name leaves
            // tree null, and the shared empty array is returned.
            switch (navObjectType)
            {
                case "Data":
                    tree = _inputs;
                    break;
                case "Inputs":
                    tree = _inputs;
                    break;
                case "Exhibits":
                    tree = _exhibits;
                    break;
                case "Methods":
                    tree = _methods;
                    break;
                case "Reports":
                    tree = _reports;
                    break;
                case "Ultimates":
                    tree = _ultimates;
                    break;
                case "Graphs":
                    tree = _graphs;
                    break;
            }
            if (tree == null)
                return EmptyTree;
            // Copies the references into a new list on each call, so callers cannot change the
            // service's lists, although the node objects themselves are shared.
            return tree.Select(n => (INavigationElement)n).ToList<INavigationElement>();
        }

        /// <summary>
        /// Only root children with ids 1000, 5000, 6000, 7000, 9000 and 8000 are read, and any
        /// other id is skipped. A section not found in the catalog keeps the list it held before.
        /// </summary>
        private void LoadCatalog(CatalogItem catalogRoot)
        {
            var np = new NodeProvider(_nodes);
            foreach (CatalogItem ci in catalogRoot.Children)
            {
                switch (ci.Id)
                {
                    case 1000:
                        _inputs = GetNavigation(np, ci, inputNode);
                        break;

                    case 5000:
                        _exhibits = GetNavigation(np, ci, exhibitNode);
                        break;

                    case 6000:
                        _methods = GetNavigation(np, ci, methodNode);
                        break;

                    case 7000:
                        _reports = GetNavigation(np, ci, reportNode);
                        break;
                    case 9000:
                        _ultimates = GetNavigation(np, ci, ultimateNode);
                        break;
                    case 8000:
                        _graphs = GetNavigation(np, ci, graphNode);
                        break;
                }
            }

            // Ultimates are loaded in the loop above before this point, which FixUpDataNode needs
            // because it reads them; ultimates and graphs get no fix-up.
            FixUpDataNode(_inputs ?? (_inputs = new List<NavigationTree>()));
            FixUpExhibitsNode(_exhibits ?? (_exhibits = new List<NavigationTree>()));
            FixUpMethodsNode(_methods ?? (_methods = new List<NavigationTree>()));
            FixUpReportsNode(_reports ?? (_reports = new List<NavigationTree>()));

            // Swapped in only after all sections succeed; if a duplicate id throws earlier, the
            // old map stays in place.
            _nodes = np.Nodes;
            FireTreeChangedEvent();
        }

        private void ClearCatalog()
        {
            // All six sections share one empty array, which GetNavigationTree copies into an empty
            // list for any section.
            _inputs = _exhibits = _methods = _reports = _ultimates = _graphs = new NavigationTree[0];
            _nodes = new Dictionary<int, NavigationTree>();
        }

        /// <summary>
        /// Recursive depth-first build. The catalog item itself is not turned into a node; its
        /// children get parent as their Parent. For example, an item with child A holding B and C
        /// returns [A], with A.ChildNodes [B, C] and B.IsLeaf true.
        /// </summary>
        private IList<NavigationTree> GetNavigation(NodeProvider np, CatalogItem catalogItem, NavigationTree parent = null)
        {
            List<NavigationTree> children = new List<NavigationTree>();
            foreach (CatalogItem ci in catalogItem.Children)
            {
                NavigationTree child = np.GetNode(ci.Id, ci.Name, parent);
                child.DataObjectType = ci.DataObjectType;
                child.ChildNodes = GetNavigation(np, ci, child);
                // Leaf status comes only from having no children, whatever the catalog says.
                child.IsLeaf = child.ChildNodes.Count == 0;
                children.Add(child);
            }
            // Sorted at every level using NavigationTree's default ordering.
            children.Sort();
            return children;
        }

        /// <summary>
        /// Returns early for the empty array set by ClearCatalog and for an empty section.
        /// </summary>
        private void FixUpDataNode(IList<NavigationTree> tree)
        {
            if (tree.IsReadOnly || tree.Count == 0) return;
            const string DATA = "Input Triangles", ASSUMPTIONS = "Assumptions";

            // Renames only top-level entries whose name matches exactly; deeper nodes are left as
            // they are.
            Action<string, string> rename = (s, r) => tree?.Where(t => t.Name == s).ForEach(t => t.Name = r);

            // Flattens one level: keeps r's leaf children, lifts the children of every child up,
            // drops the non-leaf children themselves and sorts. For example, leaf X plus branch Y
            // holding P and Q becomes [P, Q, X]. Union also drops duplicates.
            Action<NavigationTree> sortTree = (r) =>
            {
                var allChildren = r.ChildNodes.SelectMany(t => t.ChildNodes);
                var merged = r.ChildNodes.Where(t => t.IsLeaf).Union(allChildren).ToList();
                merged.Sort();
                r.ChildNodes = merged;
            };

            rename(DATA, "Inputs");
            rename("Method Data", ASSUMPTIONS);
            // Results is static and is reassigned on every load; sortTree replaces its ChildNodes
            // with a new list, so the ultimates list itself is not changed.
            results.ChildNodes = _ultimates ?? EmptyTree;
            sortTree(results);
            // Placed at index 2 of the inputs section, after sorting, so the section must already
            // have at least two entries; with only one, Insert throws ArgumentOutOfRangeException.
            tree.Insert(2, results);
            // Single throws unless exactly one top-level entry is named Assumptions after the
            // rename above.
            sortTree(tree.Single(t => t.Name == ASSUMPTIONS));

        }

        /// <summary>
        /// Applies the same single top-level rename as the methods and reports fix-ups.
        /// </summary>
        private void FixUpExhibitsNode(IList<NavigationTree> tree)
        {
            if (tree.IsReadOnly || tree.Count == 0) return;

            Action<string, string> rename = (s, r) => tree?.Where(t => t.Name == s).ForEach(t => t.Name = r);

            rename("Premiums", "Premiums and Exposures");
        }

        private void FixUpMethodsNode(IList<NavigationTree> tree)
        {
            if (tree.IsReadOnly || tree.Count == 0) return;

            Action<string, string> rename = (s, r) => tree?.Where(t => t.Name == s).ForEach(t => t.Name = r);

            rename("Premiums", "Premiums and Exposures");
        }

        private void FixUpReportsNode(IList<NavigationTree> tree)
        {
            if (tree.IsReadOnly || tree.Count == 0) return;

            Action<string, string> rename = (s, r) => tree?.Where(t => t.Name == s).ForEach(t => t.Name = r);

            rename("Premiums", "Premiums and Exposures");
        }
    }
}

namespace Solrotec.ReservePro.Service.Util
{
    /// <summary>
    /// Each call starts its own thread rather than using the thread pool.
    /// </summary>
    public static class UiAsynchUtil
    {
        // This will fork a new thread with the function and invoke on the callers dispatcher the action
        public static void GetFuncAsync<TResult>
                (Func<TResult> func, Action<TResult> action)
        {
            // Captured before the thread starts, because reading CurrentDispatcher inside the new
            // thread would create a separate dispatcher for that thread.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            // A new foreground thread is created, so the process stays alive until func returns.
            // If func throws, nothing here catches it and action is never called.
            Thread thread = new Thread(() =>
            {
                var resultObj = func();

                // Only queues action; it runs when the captured dispatcher processes its queue,
                // which needs a running dispatcher loop on the calling thread.
                dispatcher.BeginInvoke(action, resultObj);
            });

            thread.Start();
        }

        // This will fork a new thread with the function and invoke on the callers dispatcher the action
        public static void GetFuncAsync<T1, TResult>
                (Func<T1, TResult> func, T1 t1, Action<TResult> action)
        {
            // Same as the overload above, with one argument passed through to func; t1 is captured
            // when the call is made.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            Thread thread = new Thread(() =>
            {
                var resultObj = func(t1);

                dispatcher.BeginInvoke(action, resultObj);
            });

            thread.Start();
        }
        /// <summary>
        /// Same pattern with two arguments, both captured when the call is made and passed to func
        /// on the new thread.
        /// </summary>
        public static void GetFuncAsync<T1, T2, TResult>
                (Func<T1, T2, TResult> func, T1 t1, T2 t2, Action<TResult> action)
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            Thread thread = new Thread(() =>
            {
                var resultObj = func(t1, t2);

                dispatcher.BeginInvoke(action, resultObj);
            });

            thread.Start();
        }

    }
}
