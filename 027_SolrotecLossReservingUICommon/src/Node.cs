/*
 * Builds a WPF tree of navigation nodes, each with two child collections, in which nodes inherit
 * state from their ancestors. Adding a node to either collection links it to its parent and binds
 * its Navigator to the parent's. If the node has no DataSource of its own, its DataSource is bound
 * to the parent's as well, optionally through a DataPath whose {name} tokens are filled from
 * ancestor Tags. When a DataSource raises PropertyChanged, the node re-announces Title, FullPath
 * and DataTitle for itself and its whole subtree on the dispatcher thread. Path, breadcrumb and
 * lookup members walk the parent links or the collections, and templates and clones copy subtrees
 * into nodes linked the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using Prirebex.Model;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Child elements written inside a Node in XAML are added to Children, so they go through the
    /// same parent-linking as nodes added in code.
    /// </summary>
    [ContentProperty("Children")]
    public class Node : DependencyObject, IEnumerable<Node>, INotifyPropertyChanged, IWeakEventListener
    {
        /// <summary>
        /// Registered as a dependency property with a null default; the constructor replaces that
        /// default with an empty collection for each instance.
        /// </summary>
        public static readonly DependencyProperty TabChildrenProperty = DependencyProperty.Register("TabChildren",
            typeof(ObservableCollection<Node>), typeof(Node), new PropertyMetadata(null));

        /// <summary>
        /// OnDataSourceChanged runs on every value change, whether the value is set locally or
        /// arrives through the binding that UpdateBinding creates.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof (object), typeof (Node), new PropertyMetadata(null, OnDataSourceChanged));

        public static readonly DependencyProperty NavigatorProperty = DependencyProperty.Register("Navigator",
            typeof(object), typeof(Node), new PropertyMetadata(null));

        public static readonly DependencyProperty RegionNavigationProperty =
            DependencyProperty.Register("RegionNavigation", typeof(UserControl), typeof(Node),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Matches one {...} token with no closing brace inside it, e.g. "{seg}" in "Rows[{seg}]".
        /// </summary>
        private static Regex _varSubstRegex = new Regex("\\{[^\\}]+\\}", RegexOptions.Compiled);
        /// <summary>
        /// Matches the first word:word pair in a Tag; group 1 is the variable name and group 2 its
        /// value.
        /// </summary>
        private static Regex _varNameRegex = new Regex("(\\w+):(\\w+)", RegexOptions.Compiled);

        /// <summary>
        /// Null means not set here, so the getter falls back to the parent's value.
        /// </summary>
        private bool? _variesBySegment;
        private string _title;
        private Node _template;
        private Node _parent;

        public int Id { get; set; }

        public DataObjectType DataObjectType { get; set; }

        public DataObjectStatus DataTableContentType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the node id.
        /// </summary>
        /// <value>The node id.</value>
        public int NodeId { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                // Falls back first to an ISupportNode data source's Title and then to Name, so the
                // displayed title can change whenever DataSource changes.
                if (String.IsNullOrEmpty(_title))
                {
                    if (DataSource is ISupportNode) return ((ISupportNode) DataSource).Title;
                    return Name;
                }
                return _title;
            }
            set { _title = value; }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        public UIElement Content { get; set; }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Node) d).OnDataSourceChanged(e);
        }


        /// <summary>
        /// Called when [data source changed].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDataSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Raised before the old source is detached, so listeners see the new value while the
            // previous subscription may still be in place.
            NotifyPropertyChanged("DataSource");

            // Unsubscribing from the old value keeps a replaced data source from refreshing this
            // node's titles.
            DetachDataSource(e.OldValue as INotifyPropertyChanged);
            AttachDataSource(e.NewValue as INotifyPropertyChanged);
        }

        /// <summary>
        /// Attaches the data source.
        /// </summary>
        /// <param name="datasource">The datasource.</param>
        private void AttachDataSource(INotifyPropertyChanged datasource)
        {
            if (datasource != null)
            {
                // These notifications are raised only when the new value implements
                // INotifyPropertyChanged; any other new value, or null, raises only the DataSource
                // notification.
                NotifyPropertyChanged("Title");
                NotifyPropertyChanged("FullPath");
                NotifyPropertyChanged("DataTitle");
                datasource.PropertyChanged += datasource_PropertyChanged;
            }
        }
        /// <summary>
        /// Detaches the data source.
        /// </summary>
        /// <param name="datasource">The datasource.</param>
        private void DetachDataSource(INotifyPropertyChanged datasource)
        {
            if (datasource != null)
            {
                datasource.PropertyChanged -= datasource_PropertyChanged;
            }
        }
        /// <summary>
        /// Handles the PropertyChanged event of the datasource.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void datasource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The source may raise PropertyChanged on any thread; the refresh runs directly on the
            // node's dispatcher thread and is queued to it otherwise.
            if (Dispatcher.CheckAccess())
            {
                UpdateDependents();
            }
            else
            {
                Dispatcher.BeginInvoke(UpdateDependents);
            }
        }

        private void UpdateDependents()
        {
            // Every property change of the source, whatever its name, refreshes the same three
            // derived names.
            Action<Node> updatenode = (n) =>
                {
                    n.NotifyPropertyChanged("Title");
                    n.NotifyPropertyChanged("FullPath");
                    n.NotifyPropertyChanged("DataTitle");
                };
            updatenode(this);
            // ToList takes a snapshot of the subtree before any handler runs, so handlers that
            // change the collections do not disturb the walk.
            GetAllDescendants().ToList().ForEach(updatenode);
        }

        /// <summary>
        /// Pre-order walk: each Children entry is followed by its whole subtree, and then the
        /// TabChildren entries are walked the same way; a leaf yields nothing.
        /// </summary>
        public IEnumerable<Node> GetAllDescendants()
        {
            foreach (var child in Children)
            {
                yield return child;
                foreach (var dchild in child.GetAllDescendants())
                {
                    yield return dchild;
                }
            }
            foreach (var child in TabChildren)
            {
                yield return child;
                foreach (var dchild in child.GetAllDescendants())
                {
                    yield return dchild;
                }
            }
        }

        /// <summary>
        /// Gets the full path.
        /// </summary>
        /// <value>The full path.</value>
        public string FullPath
        {
            get
            {
                // Walks up to the root but leaves out the root itself, which has no parent. For
                // root > Claims > Motor, Motor gives "Claims > Motor" and the root gives an empty
                // string.
                List<string> list = new List<string>();
                for (Node node = this; node != null; node = node._parent)
                {
                    if (node._parent != null) list.Add(node.Title);
                }
                list.Reverse();
                return String.Join(" > ", list);
            }
        }

        /// <summary>
        /// Gets the node path.
        /// </summary>
        /// <value>The node path.</value>
        public IEnumerable<Node> NodePath
        {
            get
            {
                List<Node> list = new List<Node>();
                // Same walk as FullPath, returning the nodes from the top non-root ancestor down
                // to this node; for the root the list is empty.
                for (Node node = this; node != null; node = node._parent)
                {
                    if (node._parent != null) list.Add(node);
                }
                list.Reverse();
                return list;
            }
        }

        public string SerialPath
        {
            // Joins the NodeIds of NodePath, e.g. ids 3, 7 and 12 give "3/7/12"; the root yields
            // an empty string.
            get => string.Join("/", NodePath.Select(n => n.NodeId));
        }

        /// <summary>
        /// Gets or sets the type of the view.
        /// </summary>
        /// <value>The type of the view.</value>
        public Type ViewType { get; set; }

        public bool IsTabsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// is this the default node
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public string Tag { get; set; }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public Node Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Points to the first node of a clone chain: cloning a clone keeps the original's
        /// reference rather than pointing to the intermediate copy.
        /// </summary>
        public Node CloneParent { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is template.
        /// </summary>
        /// <value><c>true</c> if this instance is template; otherwise, <c>false</c>.</value>
        public bool IsTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>The template.</value>
        public Node Template
        {
            get { return _template; }
            set
            {
                // Setting a template appends copies of its Children and TabChildren to this node;
                // the template node itself is not added.
                _template = value;
                CloneChildren(_template);
            }
        }

        public bool DisplayInBreadCrumbs { get; set; }

        public bool VariesBySegment
        {
            // Resolved on each read: the nearest ancestor with an explicit value wins, and false
            // is used when no node up to the root sets one.
            get { return _variesBySegment ?? (_parent != null ? _parent.VariesBySegment : false); }
            set { _variesBySegment = value; }
        }

        /// <summary>
        /// Gets the bread crumb title.
        /// </summary>
        /// <value>The bread crumb title.</value>
        public string BreadCrumbTitle
        {
            get
            {
                // Uses NodePath, so the root never appears, and nodes with DisplayInBreadCrumbs
                // off are skipped but their descendants still show.
                return string.Join(" > ",
                                   NodePath.Where(n => n.DisplayInBreadCrumbs)
                                           .Select(n => n.Title)
                        );
            }
        }

        /// <summary>
        /// Gets or sets the navigator.
        /// </summary>
        /// <value>The navigator.</value>
        public object Navigator
        {
            get { return GetValue(NavigatorProperty); }
            set { SetValue(NavigatorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the region navigation.
        /// </summary>
        /// <value>The region navigation.</value>
        public UserControl RegionNavigation
        {
            get { return (UserControl) GetValue(RegionNavigationProperty); }
            set { SetValue(RegionNavigationProperty, value); }
        }

        public string ParentTitle
        {
            get
            {
                // Climbs recursively until it reaches a parent titled exactly as one of these
                // strings and returns that title. If no ancestor matches, the root's missing
                // parent ends the climb with an empty string.
                var specialcase = new [] { "Paid Loss", "Incurred Loss" };
                if (Parent == null) return String.Empty;
                var parentTitle = Parent.Title;
                if (!specialcase.Contains(parentTitle)) parentTitle = Parent.ParentTitle;
                return parentTitle;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Node"/> class.
        /// </summary>
        public Node()
        {
            IsEnabled = true;
            IsTabsEnabled = true;
            // Children is a plain property while TabChildren is a dependency property; the change
            // handler is attached only to the two collections created here.
            Children = new ObservableCollection<Node>();
            TabChildren = new ObservableCollection<Node>();
            Children.CollectionChanged += Children_CollectionChanged;
            TabChildren.CollectionChanged += Children_CollectionChanged;
            DisplayInBreadCrumbs = true;
            // A weak listener with an empty property name receives every change on the shared
            // refresh object without that object keeping this node alive; each change raises
            // DataTitle.
            PropertyChangedEventManager.AddListener(Global.SystemRefreshNotificationObject, this, "");
            Id = int.MaxValue;
            DataObjectType = (DataObjectType)(-1);
        }

        /// <summary>
        /// Handles the CollectionChanged event of the Children collections.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled; other collection actions leave the parent link and bindings of
            // the affected nodes as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                e.NewItems.Cast<Node>().ToList().ForEach(LinkToParent);
            }
        }

        /// <summary>
        /// Links to parent.
        /// </summary>
        /// <param name="child">The child.</param>
        private void LinkToParent(Node child)
        {
            if (child != null)
            {
                // The parent link must be set before UpdateBinding, because DataPath tokens are
                // resolved starting from this parent.
                child._parent = this;
                // Binding to the parent's Navigator means a navigator set on the root reaches
                // every linked node below it.
                var binding = new Binding
                {
                    Path = new PropertyPath(NavigatorProperty),
                    Source = this,
                };
                BindingOperations.SetBinding(child, NavigatorProperty, binding);
                child.UpdateBinding(this);
            }
        }

        /// <summary>
        /// Updates the binding.
        /// </summary>
        /// <param name="parent">The parent.</param>
        private void UpdateBinding(Node parent)
        {
            // A node that already holds a non-null DataSource keeps it; only an empty node gets a
            // binding to its parent's source.
            if (DataSource == null)
            {
                if (String.IsNullOrEmpty(DataPath))
                {
                    var binding = new Binding
                                      {
                                          Path = new PropertyPath(DataSourceProperty),
                                          Source = parent,
                                      };
                    BindingOperations.SetBinding(this, DataSourceProperty, binding);
                }
                else
                {
                    // With DataPath "Items[{seg}]" and an ancestor Tag "seg:Auto", the binding
                    // path becomes "DataSource.Items[Auto]" on the parent.
                    var binding = new Binding
                                      {
                                          Path = new PropertyPath("DataSource." + GetResolvedPath()),
                                          Source = parent,
                                      };
                    BindingOperations.SetBinding(this, DataSourceProperty, binding);
                }
            }
        }

        /// <summary>
        /// Gets or sets the data path.
        /// </summary>
        /// <value>The data path.</value>
        public string DataPath { get; set; }

        private string GetResolvedPath()
        {
            return GetResolvedPath(this, DataPath);
        }

        /// <summary>
        /// Joins the resolved DataPaths along NodePath with dots and skips nodes whose DataPath is
        /// null, e.g. "Book" then "Items[Auto]" gives "Book.Items[Auto]".
        /// </summary>
        public string GetFullResolvedDataPath()
        {
            var fullpath = new StringBuilder();
            foreach (var node in NodePath)
            {
                if (node.DataPath != null)
                {
                    if (fullpath.Length > 0) fullpath.Append('.');
                    fullpath.Append(node.GetResolvedPath());
                }
            }
            return fullpath.ToString();
        }

        private static string GetResolvedPath(Node node, string datapath)
        {
            string fullpath = datapath;
            // Every {name} token is replaced by GetValueForTagVar, starting at the node's parent;
            // an unknown name is replaced by an empty string.
            if (datapath.Contains('{') && datapath.Contains('}'))
                foreach (Match reg in _varSubstRegex.Matches(datapath))
                {
                    string capture = reg.Groups[0].Value;
                    string varname = capture.Substring(1, capture.Length - 2);
                    fullpath = fullpath.Replace(capture, GetValueForTagVar(node._parent, varname));
                }
            return fullpath;
        }

        /// <summary>
        /// Searches upward from the given node, itself included. Only the first word:word pair in
        /// each Tag is checked, so a Tag "x:1 seg:Auto" never supplies seg.
        /// </summary>
        static public string GetValueForTagVar(Node node, string varname)
        {
            for (; node != null; node = node._parent)
            {
                if (!string.IsNullOrEmpty(node.Tag))
                {
                    var m = _varNameRegex.Match(node.Tag);
                    if (m.Success && m.Groups[1].Value == varname)
                        return m.Groups[2].Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Depth-first search through Children only; nodes reachable only through TabChildren are
        /// not found. Returns the first match, or null.
        /// </summary>
        public Node FindName(string name)
        {
            if (name == this.Name)
                return this;

            foreach (var child in this.Children)
            {
                Node node = child.FindName(name);
                if (null != node) return node;
            }
            return null;
        }

        /// <summary>
        /// Mirrors FindName, but compares Tag and descends only through TabChildren.
        /// </summary>
        public Node FindTag(string name)
        {
            if (name == this.Tag)
                return this;

            foreach (var child in this.TabChildren)
            {
                Node node = child.FindTag(name);
                if (null != node) return node;
            }
            return null;
        }

        #region IEnumerable<Node> Members

        /// <summary>
        /// Enumerating a Node yields its direct Children only, not TabChildren or deeper nodes.
        /// </summary>
        public IEnumerator<Node> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        #endregion

        private void CloneChildren(Node node)
        {
            foreach (Node n in node.Children)
            {
                // Each copy is built with this node as its parent, and the Add then runs
                // LinkToParent again, binding its Navigator to this node.
                Children.Add(n.Clone(this));
            }
            foreach (Node n in node.TabChildren)
            {
                TabChildren.Add(n.Clone(this));
            }
        }

        /// <summary>
        /// Deep copy of the node and both child collections; Name, Id, Content, Navigator,
        /// Template, IsTemplate and VariesBySegment are not copied.
        /// </summary>
        public Node Clone(Node parent = null)
        {
            Node node = new Node {_parent = parent};
            node.CloneParent = CloneParent ?? this;
            // Reads the computed Title, so a title that came from DataSource or Name is stored as
            // a fixed title on the copy.
            node.Title = Title;
            node.NodeId = NodeId;
            node.DisplayInBreadCrumbs = DisplayInBreadCrumbs;
            // The copy gets the current DataSource as a local value, not a binding; only a null
            // value leaves it open to binding from its new parent.
            node.DataSource = DataSource;
            node.DataPath = DataPath;
            node.ViewType = ViewType;
            node.IsTabsEnabled = IsTabsEnabled;
            node.Tag = Tag;
            node.IsEnabled = IsEnabled;
            node.IsExpanded = IsExpanded;
            node.IsDefault = IsDefault;

            node.CloneChildren(this);

            return node;
        }

        /// <summary>
        /// Like Clone, but it leaves IsEnabled and IsExpanded at the constructor defaults of true
        /// and false.
        /// </summary>
        public Node SpecialClone(Node parent = null)
        {
            Node node = new Node { _parent = parent };
            node.CloneParent = CloneParent ?? this;
            // Title may read the DataSource dependency property, and WPF only allows
            // dependency-property reads on the object's own dispatcher thread, so these reads go
            // through Dispatcher.Retrieve.
            node.Title = Dispatcher.Retrieve(() => Title);
            node.NodeId = NodeId;
            node.DisplayInBreadCrumbs = DisplayInBreadCrumbs;
            node.DataSource = Dispatcher.Retrieve(() => DataSource);
            node.DataPath = DataPath;
            node.ViewType = ViewType;
            node.IsTabsEnabled = IsTabsEnabled;
            node.Tag = Tag;
            node.IsDefault = IsDefault;

            node.SpecialCloneChildren(this);

            return node;
        }

        private void SpecialCloneChildren(Node node)
        {
            foreach (Node n in node.Children)
            {
                Children.Add(n.SpecialClone(this));
            }
            // TabChildren is a dependency property and is read through the dispatcher; Children is
            // a plain property and is read directly.
            foreach (Node n in node.Dispatcher.Retrieve(() => node.TabChildren))
            {
                TabChildren.Add(n.SpecialClone(this));
            }
        }

        public override string ToString()
        {
            return Title;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on the calling thread; data-source changes reach it through
        /// UpdateDependents, which is on the dispatcher thread.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only notifications from PropertyChangedEventManager are handled; returning false for
            // any other manager reports the event as not handled.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                this.NotifyPropertyChanged("DataTitle");
                return true;
            }
            return false;
        }

        public bool IsAggregation()
        {
            // A plain substring test on the breadcrumb text, so the phrase can match in any node
            // title shown on the path.
            return this.BreadCrumbTitle.Contains("ODP Bootstrap Aggregation");
        }

        public bool IsGLM()
        {
            // True when any node on NodePath has a DataPath exactly equal to "GLM"; the root is
            // not on that path and is not checked.
            return NodePath.Select(n => n.DataPath).Contains("GLM");
        }

        public ObservableCollection<Node> Children { get; private set; }

        public ObservableCollection<Node> TabChildren
        {
            get { return (ObservableCollection<Node>)GetValue(TabChildrenProperty); }
            set { SetValue(TabChildrenProperty, value); }
        }
    }
}
