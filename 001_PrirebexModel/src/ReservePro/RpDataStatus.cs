/*
 * Carries a single integer source identifier with no behaviour.
 */
namespace Prirebex.Model.ReservePro {
	public class RpDataStatus {
		public int SourceId { get; set; }
	}
}
