/*
 * Minimal field definition contract with a read-only name; PeriodField implements it.
 */
namespace Solrotec.Data.Interfaces
{
	public interface IFieldDef
	{
		string Name { get; }
	}
}
