using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.Common
{
	/// <summary>
	/// Definition of a custom method
	/// </summary>
	public class MethodDefinition
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the short name.
		/// </summary>
		public string ShortName { get; set; }

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		public int? Id { get; set; }

		/// <summary>
		/// Gets or sets the basis.
		/// </summary>
		public int Basis { get; set; }

		/// <summary>
		/// Gets or sets the ultimate index.
		/// </summary>
		public int? UltimateIndex { get; set; }

		/// <summary>
		/// Gets or sets the columns.
		/// </summary>
		public IList<ColumnDefinition> Columns { get; set; }

		/// <summary>
		/// See Method Enum
		/// </summary>
		/// <value>
		/// The type of the method.
		/// </value>
		public int MethodType { get; set; }

		/// <summary>
		/// Checks to see if method definitions are identical, 
		/// other than Id -- which is non-unique
		/// </summary>
		public bool SameDefinition(MethodDefinition other)
		{
			// Ignores Id and compares columns with their own SameDefinition. other must not be
			// null.
			return this.Name == other.Name &&
				   this.ShortName == other.ShortName &&
				   this.Basis == other.Basis &&
				   this.UltimateIndex == other.UltimateIndex &&
				   this.MethodType == other.MethodType &&
				   ColumnsSame(this.Columns, other.Columns);
		}

		/// <summary>
		/// Have to compare list items not the collections themselves as that does not check items
		/// </summary>
		private static bool ColumnsSame(IList<ColumnDefinition> columns1, IList<ColumnDefinition> columns2)
		{
			if (columns1 == null)
			{
				return columns2 == null;
			}

			if (columns2 == null)
			{
				return false;
			}

			if (columns1.Count != columns2.Count)
			{
				return false;
			}

			// Columns are paired by position, so the same columns in another order do not match.
			return !columns1.Where((t, i) => !t.SameDefinition(columns2[i])).Any();
		}

		/// <summary>
		/// Unlike SameDefinition this includes Id and uses the columns' Equals.
		/// </summary>
		protected bool Equals(MethodDefinition other)
		{
			return string.Equals(this.Name, other.Name) &&
				   string.Equals(this.ShortName, other.ShortName) &&
				   this.Id == other.Id &&
				   this.Basis == other.Basis &&
				   this.UltimateIndex == other.UltimateIndex &&
				   this.MethodType == other.MethodType &&
				   ColumnsEqual(this.Columns, other.Columns);

		}

		/// <summary>
		/// Have to compare list items not the collections themselves as that does not check items
		/// </summary>
		private static bool ColumnsEqual(IList<ColumnDefinition> columns1, IList<ColumnDefinition> columns2)
		{
			if (columns1 == null)
			{
				return columns2 == null;
			}

			if (columns2 == null)
			{
				return false;
			}

			if (columns1.Count != columns2.Count)
			{
				return false;
			}

			return !columns1.Where((t, i) => !t.Equals(columns2[i])).Any();
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Needs an exact type match, so a subclass instance never equals a base instance.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return this.Equals((MethodDefinition)obj);
		}

		/// <summary>
		/// Columns are left out, so equal objects still hash equally. Unchecked lets the 397
		/// multiply wrap instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = this.Name != null ? this.Name.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (this.ShortName != null ? this.ShortName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ this.Id.GetHashCode();
				hashCode = (hashCode * 397) ^ this.Basis;
				hashCode = (hashCode * 397) ^ this.UltimateIndex.GetHashCode();
				hashCode = (hashCode * 397) ^ this.MethodType;
				return hashCode;
			}
		}

		/// <summary>
		/// Goes through Object.Equals, which handles null on either side before calling the
		/// override.
		/// </summary>
		public static bool operator ==(MethodDefinition left, MethodDefinition right)
		{
			return System.Object.Equals(left, right);
		}

		public static bool operator !=(MethodDefinition left, MethodDefinition right)
		{
			return !System.Object.Equals(left, right);
		}
	}
}
