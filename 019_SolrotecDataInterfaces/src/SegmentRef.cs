/*
 * Concrete segment tree nodes. SegmentRef keeps a typed child list and exposes it through
 * ISegmentRef as a new converted list on every read, so adding to that returned list leaves the
 * node unchanged. SegmentRef2 serves its interface Splits from a Lazy, so the splits task is
 * created on first access through the interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Solrotec.Data.Interfaces
{
	public class SegmentRef : ISegmentRef
	{
		public SegmentRef() {
			Segments = new List<SegmentRef>();
		}
		public string Name { get; set; }
		public string Id { get; set; }
		public string DataRef { get; set; }
		public string SplitRef { get; set; }
		IList<ISegmentRef> ISegmentRef.Segments { get { return this.Segments.Cast<ISegmentRef>().ToList<ISegmentRef>(); } }
		public IList<SegmentRef> Segments { get; private set; }
		public Task<StringRecordSet> Splits { get; set; }
	}

	public class SegmentRef2 : SegmentRef, ISegmentRef, ISupportLazyLoading {

		public Lazy<Task<StringRecordSet>> LazySplits { get; set; }

		Task<StringRecordSet> ISegmentRef.Splits { get { return LazySplits.Value; }
			// Setting Splits through the interface throws; assign LazySplits instead.
			set { throw new InvalidOperationException(); }
		}
		public bool ShouldLazyLoad { get; set; } = true;
	}
}
