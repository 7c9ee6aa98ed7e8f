/*
 * Wraps a catalog item reference for comparison, reading Id and Name from it on each access and
 * holding a settable method type.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public class ComparisonSourceReference
	{
		public ComparisonSourceReference(Prirebex.Model.CatalogItemReference ultimate) {
			Ultimate = ultimate;
		}

		public int Id {
			// Keeps the last three digits, so an RPID of 12345 gives Id 345.
			get { return Ultimate.RPID % 1000; }
		}

		public string Name {
			get { return Ultimate.ShortName; }
		}

		public string MethodType { get; set; }

		public Prirebex.Model.CatalogItemReference Ultimate
		{
			get;
		}
	}
	}
