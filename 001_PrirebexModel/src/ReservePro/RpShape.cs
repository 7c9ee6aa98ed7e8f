/*
 * Four independent flags recording changes in exposure, exposure shift, development and
 * extrapolation.
 */
namespace Prirebex.Model.ReservePro {
	public class RpShape {
		public bool ExposureChanged { get; set; }
		public bool ExposureShifted { get; set; }
		public bool DevelopmentChanged { get; set; }
		public bool ExtrapolationChanged { get; set; }
	}
}
