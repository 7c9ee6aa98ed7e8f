/*
 * Names a data source with its owner and several string references; ToString shows the name alone
 * or with the owner in parentheses.
 */
namespace Solrotec.Data.Interfaces
{
	public class DataSourceRef
	{
		public string Name { get; set; }

		public string Owner { get; set; }

		public string Ref { get; set; }

		public string Data { get; set; }

		public string Queries { get; set; }

		public string DataSets { get; set; }

		public override string ToString()
		{
			// A null, empty or whitespace-only owner counts as absent; Name "Sales" with Owner
			// "ops" gives "Sales (ops)".
			if(string.IsNullOrWhiteSpace(Owner)) {
				return Name;
			} else {
				return string.Format("{0} ({1})", Name, Owner);
			}
		}
	}
}
