/*
 * Per-cell exclusion addressed by row and column, with a CanExclude check.
 */
namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	public interface ISupportsExclude
	{
		bool GetExcluded(int row, int column);
		void SetExcluded(int row, int column, bool isexcluded);
		bool CanExclude(int row, int column);
	}
}
