/*
 * Layout of an imported record: valuation and development period fields, extra date fields, class
 * fields and data fields.
 */
using System.Xml.Serialization;

namespace Solrotec.Data.Interfaces
{
	public class RecordDefinition
	{
		public PeriodField ValuationDate { get; set; }
		public PeriodField DevelopmentDate { get; set; }
		public PeriodField[] DateFields { get; set; }
		public ClassField[] ClassFields { get; set; }
		public DataField[] DataFields { get; set; }
	}
}
