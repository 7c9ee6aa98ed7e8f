/*
 * Stores string records under named columns, plus a separate list of filtered strings. Union
 * merges another set into this set's column order. It uses Mapper, which precomputes, for each
 * target column, the matching source column by case-insensitive name. When the orders already
 * match, Mapper returns rows unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.Data.Interfaces
{
	public class StringRecordSet
	{
		public string[] FieldNames { get; set; }
		public IList<string[]> Records { get; set; }

		public string[] Filtered { get; set; }

		public bool IsEmpty
		{
			get
			{
				return this.FieldNames == null || this.FieldNames.Length == 0 || this.Records == null || this.Records.Count == 0;
			}
		}

		public StringRecordSet Union(StringRecordSet other) {
			if(other == null) {
				return this;
			}
			// Throws if either FieldNames is null or if the two sets differ in field count or
			// names.
			var map = new Mapper(this.FieldNames, other.FieldNames);
			// Rows that StringArrayComparer deems equal collapse into one, both within this set
			// and across the two sets. The resulting row order is not preserved.
			var records = new System.Collections.Generic.HashSet<string[]>(this.Records ?? Enumerable.Empty<string[]>(), StringArrayComparer.Instance);
			foreach (var r in other.Records ?? Enumerable.Empty<string[]>())
			{
				records.Add(map.Map(r));
			}
			// HashSet throws on null input, so a null Filtered array is treated as empty.
			var filtered = new System.Collections.Generic.HashSet<string>(this.Filtered ?? new string[0]);
			filtered.UnionWith(other.Filtered ?? new string[0]);
			return new StringRecordSet()
			{
				FieldNames = this.FieldNames,
				Records = records.ToList(),
				Filtered = filtered.ToArray()
			};
		}
	}

	public class Mapper
	{
		private int[] map;
		private bool straight;
		public Mapper(string[] to, string[] from) {
			if(to == null) {
				throw new ArgumentNullException("to");
			}
			if(from == null) {
				throw new ArgumentNullException("from");
			}
			if(to.Length != from.Length) {
				throw new ArgumentException("Record size mismatch");
			}

			this.straight = true;
			this.map = new int[to.Length];
			for (int i = 0; i < to.Length; i++)
			{
				// For example, to = [A,B] and from = [b,a] gives map = [1,0], so Map(["x","y"])
				// returns ["y","x"].
				this.map[i] = Array.FindIndex(from, fn => string.Equals(fn, to[i], StringComparison.OrdinalIgnoreCase));
				if (this.map[i] < 0)
				{
					throw new ArgumentException("Field names do not match");
				}
				// The mapping stays straight only if every target column maps to its own position.
				this.straight = this.straight && this.map[i] == i;
			}
		}
		public string[] Map(string[] from) {
			if(this.straight) {
				// Returns the same array instance, so the caller shares it with the source record.
				return from;
			}
			var result = new string[this.map.Length];
			for (int i = 0; i < this.map.Length; i++)
			{
				// The input row must have at least map.Length entries; otherwise indexing throws.
				result[i] = from[this.map[i]];
			}
			return result;
		}
	}
}
