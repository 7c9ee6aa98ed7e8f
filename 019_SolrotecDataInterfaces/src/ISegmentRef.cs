/*
 * Contract for a named segment tree node with child segments and split records produced
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solrotec.Data.Interfaces
{
	public interface ISegmentRef
	{
		string Name { get; }
		string Id { get; }
		IList<ISegmentRef> Segments { get; }
		Task<StringRecordSet> Splits { get; set; }
		string DataRef { get; }
	}
}
