/*
 * Read-only id-and-name pair identifying a column data item.
 */
namespace Belnevan.Client.Common
{
	public interface IColumnDataItem
	{
		int Id { get; }
		string Name { get; }
	}
}
