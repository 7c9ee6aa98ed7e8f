/*
 * Shared comparer for string arrays used as record keys. It gives element-wise equality, a
 * matching hash, and an ordering by length first, then by ordinal element order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.Data.Interfaces
{
	public class StringArrayComparer : IEqualityComparer<string[]>, IComparer<string[]>
	{
		private static readonly StringArrayComparer instance = new StringArrayComparer();

		public static StringArrayComparer Instance
		{
			get { return instance; }
		}

		public bool Equals(string[] x, string[] y) {
			if(x == null) {
				return y == null;
			}
			if(y == null) {
				return false;
			}
			if(x.Length != y.Length) {
				return false;
			}
			// Elements compare ordinally and case-sensitively, and a null element equals only
			// null.
			return x.Select((xs, i) => string.Equals(xs, y[i])).All(same => same);
		}

		public int GetHashCode(string[] obj) {
			if(obj == null || obj.Length == 0) {
				return 0;
			}
			// XOR ignores order, so {"a","b"} and {"b","a"} hash alike. Equal strings cancel, so
			// {"a","a"} hashes to 0, the same as an empty array.
			return obj.Aggregate(0, (current, s) => s == null ? current : current ^ s.GetHashCode());
		}

		private bool IsNullOrEmpty(string[] x) {
			return x == null || x.Length == 0;
		}

		public int Compare(string[] x, string[] y) {
			bool yEmpty = IsNullOrEmpty(y);
			// Null and empty sort as equal and before any non-empty array, although Equals tells
			// them apart. Shorter arrays sort first, so {"z"} comes before {"a","a"}.
			if(IsNullOrEmpty(x)) {
				return yEmpty ? 0 : -1;
			}
			if(yEmpty) {
				return 1;
			}
			int diff = x.Length - y.Length;
			if(diff != 0) {
				return diff > 0 ? 1 : -1;
			}
			for (int k = 0; k < x.Length; k++)
			{
				diff = StringComparer.Ordinal.Compare(x[k], y[k]);
				if(diff != 0) {
					return diff;
				}
			}
			return 0;
		}
	}
}
