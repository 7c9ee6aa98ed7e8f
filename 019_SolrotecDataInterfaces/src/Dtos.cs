/*
 * Data-transfer shapes passed between data sources and callers. Fetched data nests as a segment
 * list, then segments, then measures, then developments. Each development is a list of nullable
 * doubles, so null entries stay distinct from zero values. A segment list may also carry a
 * separate remainder segment beside its listed segments.
 */
using System.Collections.Generic;
using System.Collections;

namespace Solrotec.Data.Interfaces
{
	public class FilteredClasses 
	{
		/// <summary>
		/// Starting both arrays empty lets callers enumerate them without null checks, unless a
		/// setter later assigns null.
		/// </summary>
		public FilteredClasses() {
			this.Values = new FieldCondition[] {};
			this.Provisional = new FieldCondition[] {};
		}
		public FieldCondition[] Values { get; set; }

		public FieldCondition[] Provisional { get; set; }

		public int SplitCount { get; set; }

		public string SplitRef { get; set; }
	}
		

	public class LimitsDto {
		public string Name { get; set; }
		public string Value { get; set;}
	}

	public class FiltersAndGroupingsDto {
		public IEnumerable<FieldCondition> Filters { get; set;}
		public IEnumerable<ClassField> Groupings { get; set;}
	}




	public class MeasureDataObject {
		public string Name {get; set;}
		public bool IsIncremental {get; set;}
		public IList<DevelopmentDataObject> Developments {get; set;}
	}

	/// <summary>
	/// Subclassing List&lt;double?&gt; lets a development be built directly from any sequence of
	/// nullable values.
	/// </summary>
	public class DevelopmentDataObject : List<double?> { 
		public DevelopmentDataObject(IEnumerable<double?> collection) : base(collection) {

		}
		public DevelopmentDataObject() : base() {}
	}
	public class SegmentDataObject {
		public string Id {get; set;}
		public List<string[]> SplitKey {get; set;}
		public StringRecordSet Profile {get; set;}
	    public IList<MeasureDataObject> Measures {get; set;}
	}

	public class SegmentListDataObject {
		public string Name { get; set; } 
		public string QueryId {get; set;}
		public System.DateTime ValuationDate { get; set; }
		public IList<SegmentDataObject> Segments {get; set;}
		public SegmentDataObject Remainder {get; set;}
	}

	public class ProfileSet {
		public string[] Fields { get; set; }
		public System.Collections.Generic.List<string[]> Records { get; set;}
	}
	
}
