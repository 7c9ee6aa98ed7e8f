/*
 * Orders DataSourceRef values by Name using string.CompareTo, which is culture-sensitive.
 */
using System.Collections.Generic;
using System.Collections;

namespace Solrotec.Data.Interfaces
{
	public class DataSourceRefComparer : IComparer<DataSourceRef>
	{
		public int Compare(DataSourceRef x, DataSourceRef y)
		{
			return x.Name.CompareTo(y.Name);
		}
	}
}
