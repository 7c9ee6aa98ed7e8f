/*
 * Contract for reading, writing and checking stored data set descriptors keyed by a data source
 * reference.
 */
namespace Solrotec.Data.Interfaces
{
	public interface IDataConfigurationStore
	{
		DataSetDescriptor Get(DataSourceRef dataSourceName);
		void Set(DataSourceRef dataSourceName, DataSetDescriptor config);
		bool HasConfig(DataSourceRef dataSourceName);
	}
}
