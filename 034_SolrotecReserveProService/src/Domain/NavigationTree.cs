using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Belnevan.Client.Common;
using Prirebex.Model;

namespace Solrotec.ReservePro.Service.Domain
{
    /// <summary>
    /// One node of the catalogue's navigation tree as the tree views show it. Nodes sort by name
    /// (then id). A filter narrows the visible children to the leaves whose name contains it and
    /// the folders that hold such leaves; ChildrenCount counts the visible leaves below the node.
    /// </summary>
    public class NavigationTree : INavigationElement, INotifyPropertyChanged, IComparable<NavigationTree>
    {
        private string _name;
        private bool _isExpanded;
        private IList<NavigationTree> _childNodes = new List<NavigationTree>();
        private string _filter;

        public NavigationTree(int id, string name, NavigationTree parent) : this(id, name, parent, false)
        {
        }

        public NavigationTree(int id, string name, NavigationTree parent, bool isLeaf)
        {
            Id = id;
            _name = name;
            Parent = parent;
            IsLeaf = isLeaf;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        public NavigationTree Parent { get; set; }

        public bool IsLeaf { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); }
        }

        public DataObjectType DataObjectType { get; set; }

        public IList<NavigationTree> ChildNodes
        {
            get { return _childNodes; }
            set { _childNodes = value ?? new List<NavigationTree>(); OnPropertyChanged(nameof(ChildNodes)); OnPropertyChanged(nameof(Children)); }
        }

        private IEnumerable<NavigationTree> VisibleNodes =>
            string.IsNullOrEmpty(_filter)
                ? _childNodes
                : _childNodes.Where(n => n.IsLeaf
                    ? n.Name != null && n.Name.IndexOf(_filter, StringComparison.CurrentCultureIgnoreCase) >= 0
                    : n.ChildrenCount > 0);

        public IEnumerable<NavigationTree> LeafNodes => VisibleNodes.Where(n => n.IsLeaf);

        public IEnumerable<NavigationTree> NonLeafNodes => VisibleNodes.Where(n => !n.IsLeaf);

        public IEnumerable<INavigationElement> Children => VisibleNodes;

        public IEnumerable<string> ParentFolderNames
        {
            get
            {
                var names = new List<string>();
                for (var p = Parent; p != null; p = p.Parent)
                    names.Insert(0, p.Name);
                return names;
            }
        }

        public string Path => string.Join("/", ParentFolderNames.Concat(new[] { Name }));

        public IViewReference ViewReference => null;

        public bool IsDragging { get; set; }

        public RPToken Token => new RPToken(Id, Name);

        public int ChildrenCount => VisibleNodes.Sum(n => n.IsLeaf ? 1 : n.ChildrenCount);

        public bool ShowCounter => !string.IsNullOrEmpty(_filter) && ChildrenCount > 0;

        public void SetFilter(string filter)
        {
            // Children first, so this node's counts read their new visibility.
            foreach (var child in _childNodes)
                child.SetFilter(filter);
            _filter = filter;
            OnFilterChanged();
        }

        public void ClearFilter()
        {
            SetFilter(null);
        }

        public int CompareTo(NavigationTree other)
        {
            if (other == null) return 1;
            var byName = string.Compare(Name, other.Name, StringComparison.CurrentCulture);
            return byName != 0 ? byName : Id.CompareTo(other.Id);
        }

        private void OnFilterChanged()
        {
            foreach (var property in new[] { nameof(Children), nameof(LeafNodes), nameof(NonLeafNodes), nameof(ChildrenCount), nameof(ShowCounter) })
                OnPropertyChanged(property);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
