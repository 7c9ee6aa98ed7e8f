/*
 * Contract for a settable flag controlling whether loading is deferred.
 */
namespace Solrotec.Data.Interfaces
{
	public interface ISupportLazyLoading
	{
		bool ShouldLazyLoad { get; set; }
	}
}
