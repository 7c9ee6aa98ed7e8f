/*
 * Models a node of a catalog tree: an id, a short and a long name, an object type, optional
 * formula tokens and a list of child nodes, plus a CatalogItemReference built from the same
 * values. Lookups by name or predicate check direct children first, then descend into each child
 * in order. The id's decimal digits give IsDataObject and the default DisplayId, and TraverseLeafs
 * stops descending at data objects.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belnevan.Client.Common
{
    public class CatalogItem
    {
        public int Id { get; private set; }
        private readonly string _name;
        private readonly string _longName;
        private IList<FormulaToken> tokens = null;
        private readonly List<CatalogItem> _children;
        /// <summary>
        /// Each name falls back to the other, and when both are blank the constructor sets
        /// "&lt;unknown&gt;", so neither property is null.
        /// </summary>
        public string Name => _name ?? _longName;
        public string LongName => _longName ?? _name;
        public bool IsRoot { get; set; }
        public DataObjectStatus DataStatus { get; set; }
        /// <summary>
        /// Tests the digit worth 10^8 after dropping digits above 10^9: id 123000045 gives 1 (a
        /// data object), while id 45 gives 0.
        /// </summary>
        public bool IsDataObject => (Id % 1000000000 / 100000000) != 0; //  (Local. Global, Exhibit, Method or Report)
        public bool HasChildren => _children.Count > 0;

        private int? _displayId;
        public int DisplayId
        {
            // Without an explicit value this is the id's last three digits, for example 100000045
            // gives 45.
            get => _displayId ?? (Id % 1000);
            set
            {
                _displayId = value;
            }
        }

        public bool IsUserDefined => _catalogRef.IsUserDefined;

        private CatalogItemReference _catalogRef;

        public CatalogItemReference CatalogRef => _catalogRef;

        /// <summary>
        /// Returns a friendly string representation of the object type, filtering out any type that 
        /// is a non-standard Arius Model (not Data, Method, Report or Exhibit).
        /// </summary>
        public string StringObjectType => ToString(DataObjectType);
        /// <summary>
        /// Returns a friendly string representation of the dataObjectType, filtering out 
        /// any dataObjectType that is a non-standard Arius Model (not Data, Method, Report or Exhibit).
        /// </summary>
        /// <param name="dataObjectType"></param>
        /// <returns></returns>
        public static string ToString(DataObjectType dataObjectType)
        {
            // Local and Global share the label "Data"; any value not listed becomes "None".
            switch (dataObjectType)
            {
                case DataObjectType.Local:
                case DataObjectType.Global:
                    return "Data";
                case DataObjectType.Method:
                    return "Method";
                case DataObjectType.Exhibit:
                    return "Exhibit";
                case DataObjectType.Report:
                    return "Report";
                case DataObjectType.Model:
                    return "Model";
                default:
                    return "None";
            }
        }
        /// <summary>
        /// Empty until AddToken is first called.
        /// </summary>
        public IEnumerable<FormulaToken> FormulaTokens => this.tokens ?? Enumerable.Empty<FormulaToken>();

        //Leafs
        public DataObjectType DataObjectType { get; private set; }

        public IEnumerable<CatalogItem> Children => _children;

        /// <summary>
        /// Names are trimmed and blank ones treated as absent; each new item starts with IsRoot set
        /// and no children.
        /// </summary>
        public CatalogItem(int id, string name, DataObjectType objectType, string longName = null)
        {
            this.Id = id;
            _name = string.IsNullOrWhiteSpace(name) ? null : name.Trim();
            _longName = string.IsNullOrWhiteSpace(longName) ? null : longName.Trim();
            if (_name == null && _longName == null)
                _name = "<unknown>";
            this.IsRoot = true;
            this.DataObjectType = objectType;
            _children = new List<CatalogItem>();


            if (!string.IsNullOrEmpty(Name))
            {
                _catalogRef = new CatalogItemReference(id, _longName, _name, objectType);
            }
        }

        public void AddToken(int id, DataObjectCategory category)
        {
            if (tokens == null)
            {
                tokens = new List<FormulaToken>();
            }

            // Interpolation tokens prefix the name, so an item named "Paid" yields "Interpolated
            // Paid"; other categories use Name unchanged.
            var displayName = (category == DataObjectCategory.Interpolation) ? "Interpolated " + Name : Name;
            tokens.Add(new FormulaToken(displayName, id, category));
        }

        public void AddChild(CatalogItem childItem)
        {
            _children.Add(childItem);
        }

        public void RemoveChild(CatalogItem childItem)
        {
            _children.Remove(childItem);
        }

        /// <summary>
        /// Matches direct children with a case-sensitive ordinal comparison before searching each
        /// child's subtree in turn; returns null when nothing matches.
        /// </summary>
        public CatalogItem FindByName(string childName)
        {
            return _children.FirstOrDefault(c => string.Equals(c.Name, childName))
                   ?? FindRecusrvive(childName);
        }

        private CatalogItem FindRecusrvive(string childName)
        {
            return _children.Select(c => c.FindByName(childName)).
                FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// Same order as FindByName but with a predicate; the item itself is never tested.
        /// </summary>
        public CatalogItem Find(System.Func<CatalogItem, bool> condition)
        {
            return _children.FirstOrDefault(condition) ?? FindRecusrvive(condition);
        }

        private CatalogItem FindRecusrvive(System.Func<CatalogItem, bool> condition)
        {
            return _children.Select(c => c.Find(condition)).
                FirstOrDefault(found => found != null);
        }

        public CatalogItem this[string name]
        {
            get
            {
                // Only direct children are searched, and the match ignores case under the current
                // culture, unlike FindByName.
                return _children.FirstOrDefault(c => string.Equals(name, c.Name, System.StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Dump takes level*2 of these spaces, so a level deeper than half this string's length
        /// makes Substring throw.
        /// </summary>
        private static string indent = "                                                             ";
        public static void Dump(CatalogItem root, TextWriter tw, int level)
        {
            // Writes one line per node, for example "  12:Paid" at level 1, then the children
            // sorted by Name one level deeper.
            tw.WriteLine("{0}{1}:{2}", indent.Substring(0, level * 2), root.Id, root.Name);
            foreach (var c in root.Children.OrderBy(c => c.Name))
            {
                Dump(c, tw, level + 1);
            }
        }

        public override string ToString()
        {
            return $"CatalogItem({Id},\"{Name}\")";
        }
        /// <summary>
        /// A data object is yielded without visiting its children; any other item yields the data
        /// objects below it, so a non-data item with no children yields nothing.
        /// </summary>
        public IEnumerable<CatalogItem> TraverseLeafs()
        {
            if (IsDataObject)
            {
                yield return this;
                yield break;
            }
            foreach (var c in _children.SelectMany(c => c.TraverseLeafs()))
            {
                yield return c;
            }
        }

        public IEnumerable<CatalogItem> FindAll(System.Func<CatalogItem, bool> condition)
        {
            // Direct matches come first, followed by deeper matches; Union drops any item already
            // produced.
            return _children.Where(condition).Union(FindAllRecusrvive(condition));
        }

        private IEnumerable<CatalogItem> FindAllRecusrvive(System.Func<CatalogItem, bool> condition)
        {
            return _children.SelectMany(c => c.FindAll(condition)).
                Where(found => found != null);
        }

    }
}
