/*
 * Drives WPF navigation between a node tree and the views it opens. UI elements are registered
 * through AttachToUIElement, which records the trees, the secondary tab strip and the content host
 * and installs item styles. Selecting a segment in a Selector builds or reuses that segment's data
 * and models nodes and feeds them to the two trees. Selecting a tree node sets
 * PrimarySelectedNode, which chooses the secondary tabs and the node to show; setting
 * CurrentContentNode creates the node's view, wraps it in a docking window and tracks that window
 * under the selected tree node. Window activation, deactivation and closing feed back into
 * CurrentContentNode, the secondary selection flags and tree selection, and the ActivateNode
 * command focuses a primary node's single tracked window.
 */
using Prirebex.Model;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Regions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    /// <summary>
    /// Acts both as the ActivateNode handler and as the source of its targets; its dependency
    /// properties are the state the attached controls bind to.
    /// </summary>
    public class Navigator : DependencyObject, INovusCommandHandler, INavigator
    {
        /// <summary>
        /// Tree view whose items follow a parent selector's selection; set by BindToParentSelector.
        /// </summary>
        private DependencyObject _parentSelectorTarget;
        private ContentControl _contentCtrl;
        private Control _secondaryNavCtrl;
        /// <summary>
        /// Trees registered as PrimaryData and PrimaryModels; segment selection is ignored until
        /// both are attached.
        /// </summary>
        private TreeView _treeCtrlData;
        private TreeView _treeCtrlModels;
        /// <summary>
        /// One action per attached tree view; each clears that tree's selection when given its
        /// currently selected node. They run from a window's Closed handler once a primary node has
        /// no tracked views left.
        /// </summary>
        private List<Action<Node>> _clearNodeActions = new List<Action<Node>>();
        /// <summary>
        /// Maps a node selected in a tree to the content nodes whose windows were activated while
        /// it was the primary selection. A node enters its list on the first activation of its
        /// window and leaves when that window closes.
        /// </summary>
        private Dictionary<Node, List<Node>> _primaryToSecondaryNodeMap = new Dictionary<Node, List<Node>>();

        public Navigator()
        {
            // This instance is offered as a handler on every query. The targets are the primary
            // nodes with exactly one tracked view: a node with one activated window qualifies, one
            // with two does not.
            NovusCommands.ActivateNode.QueryHandlers += (sender, e) =>
            {
                e.Results.Add(this);
            };
            NovusCommands.ActivateNode.QueryTargets += (sender, e) =>
            {
                e.Results.AddRange(_primaryToSecondaryNodeMap.Keys.Where(n => _primaryToSecondaryNodeMap[n].Count == 1));
            };
        }



        #region Dependency properties.
        #region RootNode

        /// <summary>
        /// Root of the navigation tree; its children become the primary region views, and segment
        /// nodes are added under its Data and Models children.
        /// </summary>
        public static readonly DependencyProperty RootNodeProperty =
            DependencyProperty.Register("RootNode", typeof(Node), typeof(Navigator),
            new PropertyMetadata(null, OnRootNodeChanged));

        public Node RootNode
        {
            get { return (Node)GetValue(RootNodeProperty); }
            set { SetValue(RootNodeProperty, value); }
        }

        private static void OnRootNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Navigator)d).OnRootNodeChanged(e);
        }

        protected virtual void OnRootNodeChanged(DependencyPropertyChangedEventArgs e)
        {
            ((Node)e.NewValue).Navigator = this;
        }
        #endregion

        #region PrimarySelectedNode

        /// <summary>
        /// Node selected in a primary tree; a change decides the secondary tabs and which node
        /// becomes CurrentContentNode.
        /// </summary>
        public static readonly DependencyProperty PrimarySelectedNodeProperty =
            DependencyProperty.Register("PrimarySelectedNode", typeof(Node), typeof(Navigator),
            new PropertyMetadata(null, OnPrimarySelectedNodeChanged));

        public Node PrimarySelectedNode
        {
            get { return (Node)GetValue(PrimarySelectedNodeProperty); }
            set { SetValue(PrimarySelectedNodeProperty, value); }
        }

        private static void OnPrimarySelectedNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Navigator)d).OnPrimarySelectedNodeChanged(e);
        }
        #endregion

        #region CurrentContentNode

        /// <summary>
        /// Node whose view is shown; setting it creates or reuses the node's docking window. Window
        /// activation and deactivation also write it.
        /// </summary>
        public static readonly DependencyProperty CurrentContentNodeProperty =
            DependencyProperty.Register("CurrentContentNode", typeof(Node), typeof(Navigator),
            new PropertyMetadata(null, OnCurrentContentNodeChanged));

        public Node CurrentContentNode
        {
            get { return (Node)GetValue(CurrentContentNodeProperty); }
            set { SetValue(CurrentContentNodeProperty, value); }
        }

        private static void OnCurrentContentNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Navigator)d).OnCurrentContentNodeChanged(e);
        }
        #endregion

        #region DataNode

        /// <summary>
        /// Template cloned once per segment to build that segment's data node.
        /// </summary>
        public static readonly DependencyProperty DataNodeProperty =
            DependencyProperty.Register("DataNode", typeof(Node), typeof(Navigator),
            new PropertyMetadata(null));

        public Node DataNode
        {
            get { return (Node)GetValue(DataNodeProperty); }
            set { SetValue(DataNodeProperty, value); }
        }
        #endregion        
        #region ModelsNode

        /// <summary>
        /// Template cloned once per segment to build its models node; each clone is titled with the
        /// segment's string form.
        /// </summary>
        public static readonly DependencyProperty ModelsNodeProperty =
            DependencyProperty.Register("ModelsNode", typeof(Node), typeof(Navigator),
            new PropertyMetadata(null));

        public Node ModelsNode
        {
            get { return (Node)GetValue(ModelsNodeProperty); }
            set { SetValue(ModelsNodeProperty, value); }
        }
        #endregion        

        #region SecondaryChildren

        /// <summary>
        /// Tab children listed by the Secondary items control; empty when the primary node has no
        /// tabs or tabs are disabled.
        /// </summary>
        public static readonly DependencyProperty SecondaryChildrenProperty =
            DependencyProperty.Register("SecondaryChildren", typeof(IEnumerable<Node>), typeof(Navigator),
            new PropertyMetadata(null));

        public IEnumerable<Node> SecondaryChildren
        {
            get { return (IEnumerable<Node>)GetValue(SecondaryChildrenProperty); }
            set { SetValue(SecondaryChildrenProperty, value); }
        }
        #endregion

        #region IsSegmentNode

        /// <summary>
        /// Attached flag set on nodes cloned for a segment; LaunchView looks for it along a node's
        /// path to find the segment.
        /// </summary>
        public static readonly DependencyProperty IsSegmentNodeProperty =
            DependencyProperty.RegisterAttached("IsSegmentNode", typeof(bool), typeof(Navigator),
            new PropertyMetadata(OnIsSegmentNodeChanged));

        public static void SetIsSegmentNode(DependencyObject o,bool value)
        {
            o.SetValue(IsSegmentNodeProperty, value);
        }

        public static bool GetIsSegmentNode(DependencyObject o)
        {
            return (bool)o.GetValue(IsSegmentNodeProperty);
        }

        private static void OnIsSegmentNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        #endregion
        #endregion

        #region Configuration
        /// <summary>
        /// The order of the type tests matters: TreeView and Selector both derive from
        /// ItemsControl, and Button derives from ContentControl, so the more specific types are
        /// tested first. An element matching none of them is ignored.
        /// </summary>
        public void AttachToUIElement(DependencyObject o)
        {
            if (o is TreeView)
                AttachToTreeView((TreeView)o);
            else if (o is Selector)
                AttachToSelector((Selector)o);
            else if (o is ItemsControl)
                AttachToItemsControl((ItemsControl)o);
            else if(o is Button)
                AttachToButton((Button)o);
            else if (o is ContentControl)
                AttachToContentControl((ContentControl)o);
        }
        /// <summary>
        /// Makes the tree view list whatever the source selector has selected, and reports the
        /// tree's selection as PrimarySelectedNode. Elements other than TreeView are ignored.
        /// </summary>
        public void BindToParentSelector(DependencyObject o, Selector source)
        {
            if (o is TreeView targetTreeView)
            {
                Binding binding = new Binding()
                {
                    Path = new PropertyPath(Selector.SelectedItemProperty),
                    Source = source
                };
                targetTreeView.SetBinding(TreeView.ItemsSourceProperty, binding);
                _parentSelectorTarget = targetTreeView;
                targetTreeView.SelectedItemChanged += (sender, e) => 
                {
                    // A selection that is not a Node becomes null.
                    PrimarySelectedNode = targetTreeView.SelectedItem as Node;
                };
            }
        }
        private void AttachToTreeView(TreeView treeView)
        {
            // Each tree gets one shared item style, built lazily from the control's item style
            // template, with TreeViewItem.IsSelected bound to the attached IsSelected property of
            // the item's node, so selecting a node in code selects its tree item.
            Func<Style> styleFactory = () =>
            {
                Style childStyle = GetStyle(treeView);
                Binding binding = new Binding();
                binding.Path = new PropertyPath(NavigationManager.IsSelectedProperty);
                childStyle.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, binding));
                return childStyle;
            };
            // Other navigation types get no item style but still get a clear action below.
            switch (NavigationManager.GetNavType(treeView))
            {
                case NavigationManager.NavType.PrimaryData:
                    _treeCtrlData = treeView;
                    treeView.ItemContainerStyleSelector = new SingleStyleSelector(styleFactory);
                    break;
                case NavigationManager.NavType.PrimaryModels:
                    _treeCtrlModels = treeView;
                    treeView.ItemContainerStyleSelector = new SingleStyleSelector(styleFactory);
                    break;
                case NavigationManager.NavType.PrimaryNoSelector:
                    treeView.ItemContainerStyleSelector = new SingleStyleSelector(styleFactory);
                    break;
            }

            // Registered for every tree, whatever its navigation type; the node is compared by
            // reference with the tree's current selection.
            _clearNodeActions.Add((Node node) =>
            {
                if (treeView.SelectedItem == node)
                {
                    NavigationManager.SetIsSelected(node, false);
                    PrimarySelectedNode = null;
                }
            });
        }
        private void AttachToItemsControl(ItemsControl itemsControl)
        {
            switch (NavigationManager.GetNavType(itemsControl))
            {
                case NavigationManager.NavType.Primary:
                    // Populated once, on the first Loaded event: the handler removes itself so a
                    // reloaded control does not add the views again.
                    RoutedEventHandler handler = null;
                    handler = (s, e) =>
                    {
                        itemsControl.Loaded -= handler;
                        string regionName = RegionManager.GetRegionName(itemsControl);
                        // Nothing is added when there is no service locator or region manager, or
                        // when the control has no region name.
                        var regionManager = ServiceLocator.Current != null ? ServiceLocator.Current.GetInstance<IRegionManager>() : null;
                        if (regionManager != null && !string.IsNullOrEmpty(regionName))
                        {
                            // One NavigatorItem per child of the root node goes into the named
                            // region.
                            foreach (Node node in RootNode)
                            {
                                var view = new NavigatorItem()
                                {
                                    Node = node,
                                    ItemsControl = itemsControl
                                };
                                regionManager.AddToRegion(regionName, view);
                            }
                        }
                    };
                    itemsControl.Loaded += handler;
                    break;
                case NavigationManager.NavType.Secondary:
                    // The secondary strip lists SecondaryChildren and styles each tab from the
                    // control's StyleMap, with IsChecked bound two-way to the node's
                    // IsSecondarySelected flag.
                    _secondaryNavCtrl = itemsControl;
                    itemsControl.SetBinding(ItemsControl.ItemsSourceProperty,
                   new Binding()
                   {
                       Path = new PropertyPath(SecondaryChildrenProperty),
                       Source = this
                   });
                    itemsControl.ItemContainerStyleSelector = new StyleFromNodeSelector((node) =>
                    {
                        Style style = GetStyle(itemsControl, node);
                        var isCheckedBinding =
                            new Binding()
                            {
                                Path = new PropertyPath(NavigationManager.IsSecondarySelectedProperty),
                                Mode = BindingMode.TwoWay
                            };
                        style.Setters.Add(new Setter(ToggleButton.IsCheckedProperty, isCheckedBinding));
                        return style;
                    });
                    break;
            }
        }
        private void AttachToSelector(Selector selector)
        {
            if (NavigationManager.GetNavType(selector) == NavigationManager.NavType.Selector)
            {                
                // Subscribed through WeakEventManager, so the selector holds no strong reference
                // to the navigator.
                WeakEventManager<Selector, SelectionChangedEventArgs>.AddHandler(selector, nameof(Selector.SelectionChanged), OnSegmentSelectionChanged);
            }
        }

        private void OnSegmentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSegmentSelectionChanged((Selector)sender);
        }

        private void OnSegmentSelectionChanged(Selector selector)
        {
            // Does nothing until both the data and the models tree are attached. The selected item
            // must implement ISupportNode or be null.
            if (_treeCtrlData != null && _treeCtrlModels != null)
            {
                ISupportNode item = (ISupportNode)selector.SelectedItem;
                // The root's data source follows the segment, including null when the selection is
                // cleared.
                RootNode.DataSource = item;

                if (item != null)
                {
                    Node dataNode = null, modelsNode = null;
                    CreateDataAndModelNodes(item, out dataNode, out modelsNode);

                    // The data tree lists the items of the data node's first child, the models
                    // tree those of the models node itself, so the data node needs at least one
                    // child or First throws.
                    _treeCtrlData.ItemsSource = dataNode.Children.First();
                    _treeCtrlModels.ItemsSource = modelsNode;
                }
                else
                {
                    _treeCtrlData.ItemsSource = null;
                    _treeCtrlModels.ItemsSource = null;
                }
            }
        }

        /// <summary>
        /// Reuses the nodes cached on the segment item and builds only the missing ones, so each
        /// segment gets its nodes once. A new node is a template clone bound to the item, marked as
        /// a segment node, cached on the item and added under the root's Data or Models child; e.g.
        /// an item with DataNode set and ModelsNode null gets only a new models node.
        /// </summary>
        private void CreateDataAndModelNodes(ISupportNode item, out Node dataNode, out Node modelsNode)
        {
            if(item.DataNode != null && item.ModelsNode != null)
            {
                dataNode = item.DataNode;
                modelsNode = item.ModelsNode;
                return;
            }
            dataNode = item.DataNode;
            if (dataNode == null)
            {
                dataNode = DataNode.Clone(null);
                dataNode.Navigator = this;
                dataNode.DataSource = item;
                SetIsSegmentNode(dataNode, true);
                item.DataNode = dataNode;
                AddDataNodeToRoot(dataNode);
            }
            modelsNode = item.ModelsNode;
            if (modelsNode == null)
            {
                modelsNode = ModelsNode.Clone(null);
                modelsNode.Title = $"{item}";
                modelsNode.Navigator = this;
                modelsNode.DataSource = item;
                SetIsSegmentNode(modelsNode, true);
                item.ModelsNode = modelsNode;
                AddModelsNodeToRoot(modelsNode);
            }
        }

        private void AttachToButton(Button button)
        {
            button.Click += (s, e) =>
            {
                // The button's Tag must hold the Node to show.
                Node node = button.Tag as Node;
                node.Navigator = this;
                CurrentContentNode = node;
            };
        }
        /// <summary>
        /// Requires FindName on the root to return a node named Data; RootNode.FindName("Models")
        /// below has the same requirement.
        /// </summary>
        private void AddDataNodeToRoot(Node node)
        {
            RootNode.FindName("Data").Children.Add(node);
        }
        private void AddModelsNodeToRoot(Node node)
        {
            RootNode.FindName("Models").Children.Add(node);
        }
        private void AttachToContentControl(ContentControl contentControl)
        {
            // Only the control marked NavType.Content becomes the host. It must be attached before
            // any content is shown, since its dispatcher and item style template are used.
            if (NavigationManager.GetNavType(contentControl) == NavigationManager.NavType.Content)
            {
                _contentCtrl = contentControl;
            }
        }

        /// <summary>
        /// Chooses the node to show: with one tab child and tabs disabled, that child; with no tab
        /// children or tabs disabled, the node itself; otherwise the tab child flagged IsDefault,
        /// which may be none. For example, three tab children, tabs enabled and no default leave
        /// the content unchanged.
        /// </summary>
        protected virtual void OnPrimarySelectedNodeChanged(DependencyPropertyChangedEventArgs e)
        {
            Node primaryContentNode = null;
            Node primaryNode = e.NewValue as Node;
            if (primaryNode != null)
            {
                if (primaryNode.TabChildren.Count == 1 && primaryNode.IsTabsEnabled == false)
                {
                    primaryContentNode = primaryNode.TabChildren.First();
                }
                else if(primaryNode.TabChildren.Count == 0 || primaryNode.IsTabsEnabled == false)
                {
                    primaryContentNode = primaryNode;
                }
                else if (primaryNode.TabChildren.Count > 0)
                {
                    primaryContentNode = primaryNode.TabChildren.FirstOrDefault(childNode => childNode.IsDefault);
                }

                // Tabs are listed only when enabled and present; a null primary node leaves
                // SecondaryChildren as they were.
                bool hasMultipleTabs = primaryNode.IsTabsEnabled;
                if (primaryNode.TabChildren.Count == 0)
                {
                    hasMultipleTabs = false;
                }
                if (hasMultipleTabs)
                {
                    SecondaryChildren = primaryNode.TabChildren;
                }
                else
                {
                    SecondaryChildren = Enumerable.Empty<Node>();
                }
            }
            if (primaryContentNode != null)
            {
                // Clearing first and assigning later on the dispatcher makes the assignment a real
                // change, so the change callback runs even when the same node was already current.
                CurrentContentNode = null;
                _contentCtrl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CurrentContentNode = primaryContentNode;  
                }));
            }
        }

        /// <summary>
        /// A node with a stored view reuses it, which is the docking window from an earlier visit.
        /// Otherwise a view of ViewType is built by FactoryBuilder, styled from the host's item
        /// template, given the node's Tag and DataSource, wrapped in a docking window and tracked
        /// under PrimarySelectedNode. A null node, or one with neither a view nor a ViewType, shows
        /// nothing.
        /// </summary>
        protected virtual void OnCurrentContentNodeChanged(DependencyPropertyChangedEventArgs e)
        {
            Control content = null;
            Node node = e.NewValue as Node;
            if (node != null)
            {
                content = NavigationManager.GetViewInstance(node) as Control;
                if (content == null && node.ViewType != null)
                {
                    Func<Control> factory = FactoryBuilder.Generate<Func<Control>>(node.ViewType);
                    content = factory();                    
                    content.Style = NavigationManager.GetItemStyleTemplate(_contentCtrl);
                    if (node.Tag != null)
                    {
                        content.Tag = node.Tag;
                    }                    
                    content.DataContext = node.DataSource;
                    // The reference carries the node's resolved data path and view type and
                    // becomes the window's token and title.
                    var viewReference = new ViewReference(node.GetFullResolvedDataPath(), node.ViewType)
                    {
                        Name = node.BreadCrumbTitle,
                        IsAggregation = node.IsAggregation()
                    };
                    var window = WrapInWindow(content, viewReference);
                    AttachWindowToNode(window, node, PrimarySelectedNode);
                }
            }
            if (content != null)
            {
                // Handing the view to the host is deferred to the dispatcher and happens only when
                // the host implements IFloatingWindowHost.
                _contentCtrl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IFloatingWindowHost floatingWindowHost = _contentCtrl as IFloatingWindowHost;
                    if (floatingWindowHost != null)
                    {
                        floatingWindowHost.Add(content);
                    }
                }));
            }
        }

        /// <summary>
        /// Needs the service locator to supply an IDockingWindowFactory, a Window registered under
        /// the key MainWindow and an ICompositeManager. The window is shown before returning, and
        /// the factory's result must be a Window for the final cast.
        /// </summary>
        private Window WrapInWindow(Control content, Token token)
        {
            var window = ServiceLocator.Current.GetInstance<IDockingWindowFactory>().Create(content);
            window.DataTitle =  token.Name;
            window.Token = token;
            var mainWindow = ServiceLocator.Current.GetInstance<Window>("MainWindow");
            window.Owner = mainWindow;
            window.CompositeManager = ServiceLocator.Current.GetInstance<ICompositeManager>();
            window.Show();
            return (Window)window;
        }

        private IFloatingWindow WrapInFloatingWindow(Control content)
        {
            IFloatingWindow floatingWindow = content as IFloatingWindow;
            if (floatingWindow == null)
            {
                floatingWindow = ServiceLocator.Current.GetInstance<IFloatingWindowFactory>().Create(content);
            }
            return floatingWindow;
        }


        /// <summary>
        /// Stores the window as the node's view instance and ties its lifetime to the node. When
        /// nodeOnTree is null no list is kept, so the node is never tracked for ActivateNode or for
        /// clearing tree selection.
        /// </summary>
        private void AttachWindowToNode(Window window, Node node, Node nodeOnTree)
        {
            List<Node> childNodes = null;
            if(nodeOnTree != null)
            {                
                if(_primaryToSecondaryNodeMap.ContainsKey(nodeOnTree))
                {
                    childNodes = _primaryToSecondaryNodeMap[nodeOnTree];
                }
                else
                {                    
                    childNodes = new List<Node>();
                    _primaryToSecondaryNodeMap[nodeOnTree] = childNodes;
                }                
            }

            NavigationManager.SetViewInstance(node, window);
            if (window != null)
            {
                // Activation records the node under its primary node, marks its tab selected and
                // makes it current; the stored window is then found, so no new view is built.
                window.Activated += (sender, e) =>
                {
                    if (childNodes != null && !childNodes.Contains(node))
                    {
                        childNodes.Add(node);
                    }
                    NavigationManager.SetIsSecondarySelected(node, true);                    
                    CurrentContentNode = node;
                };
                // Deactivation unmarks the tab and clears CurrentContentNode only while it still
                // points at this node.
                window.Deactivated += (sender, e) =>
                {
                    NavigationManager.SetIsSecondarySelected(node, false);
                    if (node == CurrentContentNode)
                    {                        
                        CurrentContentNode = null;
                    }
                };
                // Closing forgets the view, so the next visit builds a new one, and drops the node
                // from its list. When the list empties and the node's parent has no tab children,
                // every attached tree deselects the primary node, e.g. closing the last tracked
                // window of a primary node whose parent has no tabs.
                window.Closed += (sender, e) =>
                {
                    NavigationManager.SetViewInstance(node, null);
                    if (childNodes != null)
                    {
                        childNodes.Remove(node);                        
                        if (node.Parent != null && node.Parent.TabChildren.Count == 0 && childNodes.Count == 0)
                        {
                            _clearNodeActions.ForEach(a => a(nodeOnTree));
                        }
                    }
                };
            }            
        }

        private void RefreshContent()
        {
        }
        #endregion
        #region Style

        /// <summary>
        /// Returns a new style based on the template, because setters are added to the result and a
        /// style already in use is sealed against changes. A null template gives an empty style
        /// with no target type.
        /// </summary>
        private static Style CreateChildStyle(Style parentStyle)
        {
            Style childStyle = new Style();
            if (parentStyle != null)
            {
                childStyle.BasedOn = parentStyle;
                childStyle.TargetType = parentStyle.TargetType;
            }
            return childStyle;
        }

        private static Style GetStyle(DependencyObject parentSource)
        {            
            return CreateChildStyle(NavigationManager.GetItemStyleTemplate(parentSource));        
        }

        /// <summary>
        /// Starts from the node's style in the control's StyleMap, or from an empty style when
        /// there is no map.
        /// </summary>
        private static Style GetStyle(DependencyObject parentSource, Node node)
        {
            Style nodeStyle = null;
            StyleMap map = NavigationManager.GetStyleMap(parentSource);
            if(map != null)
            {
                nodeStyle = map.GetStyle(node);                
            }
            return CreateChildStyle(nodeStyle);            
        }

        /// <summary>
        /// For a Node with a ViewType, builds a style whose Content setter holds a fresh view of
        /// that type with the node as DataContext, and stores that view as the node's view
        /// instance. Each call creates a new view; other items use the default selector.
        /// </summary>
        private class NavigationViewStyleSelector : System.Windows.Controls.StyleSelector
        {
            public ItemsControl ItemsControl { get; private set; }

            public NavigationViewStyleSelector(ItemsControl ctrl)
            {
                ItemsControl = ctrl;
            }
            public override Style SelectStyle(object item, DependencyObject container)
            {
                Style result = null;
                if (container is FrameworkElement && item != null && item is Node)
                {
                    var node = item as Node;
                    if (node.ViewType != null)
                    {
                        Func<UserControl> factory = FactoryBuilder.Generate<Func<UserControl>>(node.ViewType);
                        var style =  GetStyle(ItemsControl);
                        var content = factory();
                        content.DataContext = node;                        
                        NavigationManager.SetViewInstance(node, content);
                        style.Setters.Add(new Setter(ContentControl.ContentProperty, content));
                        result = style;                        
                    }                
                }
                if(result == null)
                {
                    result = base.SelectStyle(item, container);
                }
                return result;
            }
        }


        /// <summary>
        /// Builds its style on first use and returns that same instance for every item.
        /// </summary>
        private class SingleStyleSelector : System.Windows.Controls.StyleSelector
        {
            private Lazy<Style> _lazyStyle;

            public SingleStyleSelector(Func<Style> styleFactory)
            {
                _lazyStyle = new Lazy<Style>(styleFactory);
            }
            public override Style SelectStyle(object item, DependencyObject container)
            {
                return _lazyStyle.Value ?? base.SelectStyle(item, container);
            }
        }

        /// <summary>
        /// Calls the factory for each Node item, so each container gets its own style; other items
        /// use the default selector.
        /// </summary>
        private class StyleFromNodeSelector : System.Windows.Controls.StyleSelector
        {
            private Func<Node, Style> _styleFactory;

            public StyleFromNodeSelector(Func<Node, Style> styleFactory)
            {
                _styleFactory = styleFactory;
            }
            public override Style SelectStyle(object item, DependencyObject container)
            {
                var node = item as Node;
                if (node != null)
                {
                    return _styleFactory(node);
                }
                else
                {
                    return base.SelectStyle(item, container);
                }
            }
        }
        #endregion
    
        /// <summary>
        /// Region view for one root child; its style comes from a new NavigationViewStyleSelector
        /// on every call, and its text is the node's string form.
        /// </summary>
        private class NavigatorItem : INovusNavigatorItem
        {
            public ItemsControl ItemsControl { get; set; }
            public Node Node { get; set; }

            public Style GetStyle(DependencyObject container)
            {
                return new NavigationViewStyleSelector(ItemsControl).SelectStyle(Node, container);
            }

            public override string ToString()
            {
                return Name;
            }

            public string Name
            {
                get
                {
                    return Node.ToString();
                }
            }
        }


        /// <summary>
        /// Acts only on ActivateNode when target and parameter are the same tracked primary node,
        /// focusing the window of the first content node recorded for it. That node's stored view
        /// instance must be a Window.
        /// </summary>
        void INovusCommandHandler.Handle(NovusCommandInfo info)
        {
            if(info.Command == NovusCommands.ActivateNode && 
                info.Target == info.Parameter &&
                _primaryToSecondaryNodeMap.TryGetValue((Node)info.Target, out List<Node> childNodes))
            {
                var targetNode = childNodes.FirstOrDefault();
                if(targetNode != null)
                {
                    ((Window)NavigationManager.GetViewInstance(targetNode)).Focus();
                }
            }
        }

        /// <summary>
        /// Shows a node directly, without going through tree selection or tabs.
        /// </summary>
        public void NavigateTo(Node node)
        {
            node.Navigator = this;
            CurrentContentNode = node;
        }

        /// <summary>
        /// Builds a window from the node's ViewType with a factory that takes the node, owned by
        /// the application's main window and shown at once. The segment is the only node on the
        /// node's path flagged IsSegmentNode; SingleOrDefault throws if more than one is flagged.
        /// </summary>
        private Window LaunchView(Node node)
        {
            
            Window result = null;
            
            if (node != null && node.ViewType != null)
            {
                Func<Node, Window> factory = FactoryBuilder.Generate<Func<Node, Window>>(node.ViewType);
                result = factory(node);
                result.Style = NavigationManager.GetItemStyleTemplate(_contentCtrl);
                result.Owner = Application.Current.MainWindow;
                result.Show();

                string title = string.Empty;
                
                Node testSegmentNode = node.NodePath.Where(GetIsSegmentNode).SingleOrDefault();
                if (testSegmentNode != null)
                {
                    var segment = (ISupportNode)testSegmentNode.DataSource;
                    title = segment.Title;
                    string uid = segment.UID;
                }
            }
            return result;
        }
    }
}
