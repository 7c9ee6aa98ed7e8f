using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prism.Mvvm;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.ReservePro.Services;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// One node of a navigation tree: a folder, a collection (its Id is the composite's id) or, in
    /// the Data tree, a table. Children keep their Parent. A filter narrows the visible children to
    /// the leaves whose name contains it and the folders that hold such leaves. Nodes of the system
    /// library are system nodes; copies of them taken into a project link to the system
    /// collections.
    /// </summary>
    public class NavNodeElement : BindableBase, INavigationElement, ICollectionsFolder, ICompositeViewReference, ISpecialSerializer
    {
        /// <summary>
        /// Folders are ElementTree (RiskSegmentTree, the drop target of the collections tree);
        /// collections are UserCollection (COLLECTION); tables are ElementArray (OBJECT).
        /// </summary>
        public enum ItemType
        {
            ElementTree,
            ElementGroup,
            UserCollection,
            ElementArray,
            RiskSegmentTree = ElementTree,
            COLLECTION = UserCollection,
            OBJECT = ElementArray
        }

        /// <summary>
        /// Marks the element of a tree item template that counts as the item's drop area.
        /// </summary>
        public static readonly DependencyProperty IsVisualDropTargetProperty =
            DependencyProperty.RegisterAttached("IsVisualDropTarget", typeof(bool), typeof(NavNodeElement), new PropertyMetadata(false));

        public static bool GetIsVisualDropTarget(DependencyObject target)
        {
            return (bool)target.GetValue(IsVisualDropTargetProperty);
        }

        public static void SetIsVisualDropTarget(DependencyObject target, bool value)
        {
            target.SetValue(IsVisualDropTargetProperty, value);
        }

        private string _name;
        private bool _isExpanded;
        private bool _isSelected;
        private string _filter;

        public NavNodeElement()
        {
            Children = new ObservableCollection<NavNodeElement>();
            Children.CollectionChanged += OnChildrenChanged;
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public int Id { get; set; }

        public ItemType NodeType { get; set; }

        public ObservableCollection<NavNodeElement> Children { get; private set; }

        public NavNodeElement Parent { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Licence feature the node needs to be shown; empty for every user.
        /// </summary>
        public string LicenseContext { get; set; }

        public bool IsContextVisible { get; set; }

        public bool IsEditable { get; set; }

        /// <summary>
        /// A node of the system collection library.
        /// </summary>
        public bool IsSystemNode { get; set; }

        /// <summary>
        /// A project node that stands for a system node (a system collection by its id).
        /// </summary>
        public bool IsSystemLink { get; set; }

        public bool IsSystemCollectionNode => IsSystemNode || IsSystemLink;

        public bool IsLeaf => NodeType == ItemType.COLLECTION || NodeType == ItemType.OBJECT;

        public bool IsDragging { get; set; }

        public IEnumerable<NavNodeElement> VisibleChildren =>
            string.IsNullOrEmpty(_filter)
                ? Children
                : Children.Where(n => n.IsLeaf
                    ? n.Name != null && n.Name.IndexOf(_filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                    : n.ChildrenCount > 0);

        /// <summary>
        /// Visible leaves below this node.
        /// </summary>
        public int ChildrenCount => VisibleChildren.Sum(n => n.IsLeaf ? 1 : n.ChildrenCount);

        public bool ShowCounter => !string.IsNullOrEmpty(_filter) && ChildrenCount > 0;

        /// <summary>
        /// Names of the named ancestors, the top first.
        /// </summary>
        public IEnumerable<string> ParentFolderNames
        {
            get
            {
                var names = new List<string>();
                for (var p = Parent; p != null; p = p.Parent)
                {
                    if (!string.IsNullOrEmpty(p.Name))
                        names.Insert(0, p.Name);
                }
                return names;
            }
        }

        public string Path => string.Join("/", ParentFolderNames.Concat(new[] { Name }));

        public IViewReference ViewReference => null;

        public DataObjectType DataObjectType =>
            NodeType == ItemType.COLLECTION ? DataObjectType.Collection
            : NodeType == ItemType.OBJECT ? XEngine.GetDataObjectType(Id)
            : DataObjectType.None;

        public RPToken Token => new RPToken(Id, Name);

        IEnumerable<INavigationElement> INavigationElement.Children => VisibleChildren;

        public void SetFilter(string filter)
        {
            // Children first, so this node's counts read their new visibility.
            foreach (var child in Children)
                child.SetFilter(filter);
            _filter = filter;
            OnPropertyChanged(nameof(VisibleChildren));
            OnPropertyChanged(nameof(ChildrenCount));
            OnPropertyChanged(nameof(ShowCounter));
        }

        public void ClearFilter()
        {
            SetFilter(null);
        }

        /// <summary>
        /// A copy without children. A copy of a system node is a project node linking to it.
        /// </summary>
        public NavNodeElement ShallowCopy()
        {
            return new NavNodeElement
            {
                Name = Name,
                Id = Id,
                NodeType = NodeType,
                LicenseContext = LicenseContext,
                IsContextVisible = IsContextVisible,
                IsEditable = IsEditable,
                IsExpanded = IsExpanded,
                IsSystemLink = IsSystemLink || IsSystemNode
            };
        }

        /// <summary>
        /// A copy of the node and its descendants, made as ShallowCopy makes each node.
        /// </summary>
        public NavNodeElement Clone()
        {
            var copy = ShallowCopy();
            foreach (var child in Children)
                copy.Children.Add(child.Clone());
            return copy;
        }

        internal void MarkAsSystemNode()
        {
            IsSystemNode = true;
            foreach (var child in Children)
                child.MarkAsSystemNode();
        }

        /// <summary>
        /// The node's properties, then "NumberChildren" and each child as "Child_i".
        /// </summary>
        public void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => Name);
            s.Serialize(() => Id);
            s.Serialize(() => NodeType);
            s.Serialize(() => LicenseContext);
            s.Serialize(() => IsContextVisible);
            s.Serialize(() => IsEditable);
            s.Serialize(() => IsSystemLink);
            s.Serialize(() => IsSelected);
            s.Serialize(() => IsExpanded);

            if (isLoading)
                Children.Clear();

            int numberChildren = Children.Count;
            s.Serialize(() => numberChildren, "NumberChildren");
            for (int i = 0; i < numberChildren; i++)
            {
                var child = isLoading ? new NavNodeElement() : Children[i];
                s.Serialize(() => child, "Child_" + i);
                if (isLoading)
                    Children.Add(child);
            }
        }

        #region ICollectionsFolder

        string ICollectionsNode.Id => Id.ToString(CultureInfo.InvariantCulture);

        public IEnumerable<ICollectionsFolder> Folders => Children.Where(n => !n.IsLeaf);

        public IEnumerable<ICollectionsNode> ChildNodes => Children;

        public ICollectionsFolder GetFolder(string id)
        {
            return Folders.FirstOrDefault(f => f.Id == id);
        }

        public ICollectionsFolder CreateFolder(string id, string name)
        {
            return AddChild(new NavNodeElement { Id = ParseId(id), Name = name, NodeType = ItemType.RiskSegmentTree });
        }

        public ICompositeViewReference GetCollection(string id)
        {
            return Collections.FirstOrDefault(c => c.Id == id);
        }

        public ICompositeViewReference FindCollectionByName(string id)
        {
            return Collections.FirstOrDefault(c => c.Name == id);
        }

        public ICompositeViewReference CreateCollection(string id, string name)
        {
            return AddChild(new NavNodeElement { Id = ParseId(id), Name = name, NodeType = ItemType.COLLECTION });
        }

        public ICompositeViewReference CreateSystemLink(int refId, string name)
        {
            return AddChild(new NavNodeElement { Id = refId, Name = name, NodeType = ItemType.COLLECTION, IsSystemLink = true });
        }

        public void ClearContent()
        {
            Children.Clear();
        }

        private IEnumerable<ICompositeViewReference> Collections => Children.Where(n => n.NodeType == ItemType.COLLECTION);

        private NavNodeElement AddChild(NavNodeElement node)
        {
            Children.Add(node);
            return node;
        }

        private static int ParseId(string id)
        {
            int value;
            return int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        #endregion

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (NavNodeElement child in e.OldItems)
                {
                    if (child.Parent == this)
                        child.Parent = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (NavNodeElement child in e.NewItems)
                    child.Parent = this;
            }
            OnPropertyChanged(nameof(VisibleChildren));
        }
    }
}
