/*
 * Zero-first flag with a property setter and a separate SetZeroFirstUnchecked method.
 */
namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	public interface ISupportsFirstZero
	{
		bool ZeroFirst { get; set; }
		void SetZeroFirstUnchecked(bool value);
	}
}
