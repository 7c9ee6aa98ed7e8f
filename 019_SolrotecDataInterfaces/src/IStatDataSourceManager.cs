/*
 * Contract resolving a statistical data source by its name.
 */
namespace Solrotec.Data.Interfaces
{
	public interface IStatDataSourceManager
	{
		IStatDataSource Get(string name);
	}
}
