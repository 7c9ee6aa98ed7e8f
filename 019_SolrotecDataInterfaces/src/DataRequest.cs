/*
 * Request shapes for fetching data: a general DataRequest, a cell-level variant adding a grid
 * position, and a standalone record payload with field names.
 */
namespace Solrotec.Data.Interfaces
{
	/// <summary>
	/// Inherits every DataRequest member and adds a row and column index.
	/// </summary>
	public class CellClaimsDataRequest : DataRequest
	{
		public int RowIndex { get; set; }
		public int ColumnIndex { get; set; }
	}

	public class DataRequest 
	{
		public string DataSourceRef { get; set; }
		public System.DateTime? ValuationDate { get; set; }
		public ProjectConfig Shape { get; set; }
		public string[] Measures { get; set; }
		public string QueryRef { get; set; }
		public StringRecordSet Splits { get; set; }
		public bool HasLimit { get; set; }
		public int Limit { get; set; }
		public string PriorRow { get; set; }
	}

	public class TriangleDataRequest
	{
		public string[] FieldNames { get; set; }
		public System.Collections.Generic.IList<string[]> Records { get; set; }
		public string PriorRow { get; set; }
	}
}
