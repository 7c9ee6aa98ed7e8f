/*
 * Builds an index of the catalog's data objects that formulas can refer to, and converts between
 * display names such as "Paid (SDF)" and formula tokens. The constructor walks the catalog tree
 * once. For each category it finds that category's container nodes and gathers the data objects
 * under them into idIndex, then derives mainIndex keyed by unique name. Later lookups read only
 * these two dictionaries, so changes to the catalog after construction are not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.Common.Formula
{
	public class FormulaNamespace : IFormulaNamespace
	{
		#region static
		/// <summary>
		/// Lightweight entry stored in mainIndex; GetToken builds its token from UniqueName rather
		/// than the plain Name.
		/// </summary>
		private class DataObjectRef : IFormulaDataItem
		{
			public int Id
			{
				get;
				set;
			}

			public string Name
			{
				get;
				set;
			}

			public string Prefix
			{
				get;
				set;
			}

			public string UniqueName
			{
				get;
				set;
			}

			public bool HasData
			{
				get;
				set;
			}

			public DataObjectCategory Category
			{
				get;
				set;
			}

			public FormulaToken GetToken()
			{
				return new FormulaToken(UniqueName, Id, Category);
			}
		}

		/// <summary>
		/// Each entry is a category, the catalog id of a container node for it, and whether data
		/// objects are gathered from all descendants (true) or only from direct children (false).
		/// </summary>
		private static List<Tuple<DataObjectCategory, Int32, Boolean>> categoryDefs = new List<Tuple<DataObjectCategory, Int32, Boolean>>
		{
			Tuple.Create(DataObjectCategory.Loss, 1000, false),		// _id
			Tuple.Create(DataObjectCategory.Loss, 1005, true),
			Tuple.Create(DataObjectCategory.Loss, 1001, true),
			Tuple.Create(DataObjectCategory.Claim, 2000, true),		// _sdf
			Tuple.Create(DataObjectCategory.IClaim, 9060, true),	// _isdf
			Tuple.Create(DataObjectCategory.ULAE, 3000, true),		// _ult
			Tuple.Create(DataObjectCategory.Ultimate, 9010, true),	// _ult
			Tuple.Create(DataObjectCategory.PULAE, 9050, true),		// _pult
			Tuple.Create(DataObjectCategory.Premium, 1010, true)	// _mid
		};
		/// <summary>
		/// A category absent from categoryDefs, such as Column or None, gets an empty sequence
		/// here, so LoadDataObjects finds nothing for it.
		/// </summary>
		private static readonly ILookup<DataObjectCategory, Tuple<Int32, Boolean>> categoryContainers = categoryDefs.ToLookup(p => p.Item1, p => Tuple.Create(p.Item2, p.Item3));
		private static readonly Dictionary<DataObjectCategory, String> suffixes = new Dictionary<DataObjectCategory, String>
		{
			{DataObjectCategory.Loss,      "ID"},
			{DataObjectCategory.Claim,     "SDF"},
			{DataObjectCategory.IClaim,    "ISDF"},
			{DataObjectCategory.ULAE,      "ULT"},
			{DataObjectCategory.Ultimate,  "ULT"},
			{DataObjectCategory.PULAE,     "PULT"},
			{DataObjectCategory.Premium,   "MID"},
			{DataObjectCategory.Column,    "COL"}
		};
		/// <summary>
		/// Captures everything before the final parenthesised group as the root and the group's
		/// content as the suffix; the group itself may not contain parentheses.
		/// </summary>
		private static Regex fqn = new Regex(@"^(.+)\(([^\(\)]+)\)$");

		/// <summary>
		/// For "Paid (SDF)" the root is "Paid" and the suffix matches Claim. When there is no
		/// parenthesised suffix, or the suffix is not in suffixes, the whole input comes back
		/// unchanged with None.
		/// </summary>
		public static Tuple<String, DataObjectCategory> ParseName(String name)
		{
			var match = fqn.Match(name);
			if (!match.Success)
				return Tuple.Create(name, DataObjectCategory.None);

			var suff = match.Groups[2].Value;
			var root = match.Groups[1].Value.Trim();

			foreach (var kv in suffixes)
			{
				if (String.Equals(kv.Value, suff, StringComparison.InvariantCultureIgnoreCase))
					return Tuple.Create(root, kv.Key);
			}

			return Tuple.Create(name, DataObjectCategory.None);
		}
		#endregion

		#region instance
		private CatalogItem _catalogRoot;
		private Dictionary<String, DataObjectRef> mainIndex = new Dictionary<String, DataObjectRef>();
		private Dictionary <Int32, Tuple<DataObjectCategory, CatalogItem, DataObjectStatus>> idIndex = new  Dictionary<int, Tuple<DataObjectCategory, CatalogItem, DataObjectStatus>>();

		public FormulaNamespace(CatalogItem catalogRoot)
		{
			_catalogRoot = catalogRoot;
			Initialize();
		}

		private void Initialize()
		{

			mainIndex = new Dictionary<String, DataObjectRef>();

			// ToDictionary throws if the same catalog id is gathered twice, whether under one
			// category or several.
			idIndex = (from cat in Enum.GetValues(typeof(DataObjectCategory)).Cast<DataObjectCategory>()
					   from item in this.LoadDataObjects(cat)
					   select Tuple.Create(cat, item.Item1, item.Item2)
						 ).ToDictionary(i => i.Item2.Id);

			foreach (var v in idIndex.Values)
			{
				// Produces the "Name (SUFFIX)" form that ParseName splits back apart; if two items
				// yield the same string, the later one replaces the earlier in mainIndex.
				var uniqueName = String.Format("{0} ({1})", v.Item2.Name, GetSuffix(v.Item1));
				mainIndex[uniqueName] = new DataObjectRef
				{
					Id = v.Item2.Id,
					Name = v.Item2.Name,
					UniqueName = uniqueName,
					HasData = v.Item3 == DataObjectStatus.OK,
					Category = v.Item1
				};
			}
		}
		/// <summary>
		/// Returns null for an id not found at construction; the token carries the plain catalog
		/// Name, not the suffixed unique name.
		/// </summary>
		public FormulaToken GetDataItem(Int32 id)
		{
			Tuple<DataObjectCategory, CatalogItem, DataObjectStatus> value;
			if (!idIndex.TryGetValue(id, out value))
				return null;

			return new FormulaToken(value.Item2.Name, id, value.Item1);
		}

		/// <summary>
		/// Reads mainIndex, which Initialize fills from the catalog once at construction.
		/// </summary>
		public IEnumerable<IFormulaDataItem> GetDataItems(DataObjectCategory objectCategory)
		{
			return from d in mainIndex.Values
				   where d.Category == objectCategory
				   orderby d.Name
				   select d;
		}
		string IFormulaNamespace.GetSuffix(DataObjectCategory cat)
		{
			return GetSuffix(cat);
		}

		/// <summary>
		/// Categories without an entry fall back to the enum member's name, so None gives "None".
		/// </summary>
		public static string GetSuffix(DataObjectCategory cat)
		{
			String suff;
			if (suffixes.TryGetValue(cat, out suff))
				return suff;
				
			return cat.ToString();
		}

		/// <summary>
		/// Tokens with no category or no reference id, and ids no longer in the index, come back as
		/// the same instance; otherwise a new token with the current catalog name replaces it.
		/// </summary>
		public FormulaToken UpdateName(FormulaToken token)
		{
			if (token.Category == DataObjectCategory.None)
				return token;

			if (!token.RefId.HasValue)
				return token;

			var item = GetDataItem(token.RefId.Value);
			return item ?? token;
		}

		public IEnumerable<Tuple<CatalogItem, DataObjectStatus>> LoadDataObjects(DataObjectCategory category)
		{
			// Evaluated lazily; a container id that Find cannot locate gives null, and
			// LoadChildren yields nothing for it.
			var ret = from c in categoryContainers[category]
						 from t in this.LoadChildren(_catalogRoot.Find(ci => ci.Id == c.Item1), c.Item2)
						 select t;

			return ret;
		}

		/// <summary>
		/// Data objects are yielded without looking inside them; only other nodes are descended
		/// into, and only when recursive is true.
		/// </summary>
		private IEnumerable<Tuple<CatalogItem, DataObjectStatus>> LoadChildren(CatalogItem node, Boolean recursive)
		{
			if (node == null)
				yield break;

			foreach (var item in node.Children)
			{
				if (item.IsDataObject)
					yield return Tuple.Create(item, DataObjectStatus.OK);
				else if (recursive)
				{
					foreach (var desc in this.LoadChildren(item, true))
						yield return desc;
				}
			}
		}
		#endregion
	}
}
