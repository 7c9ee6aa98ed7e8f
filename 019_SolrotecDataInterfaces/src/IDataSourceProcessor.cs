/*
 * Contract exposing the integer id of the current data source.
 */
namespace Solrotec.Data.Interfaces
{
	public interface IDataSourceProcessor
	{
		int GetCurrentDataSourceId();
	}
}
