/*
 * Empty internal type with no members, usable only inside this assembly.
 */
namespace Solrotec.Data.Interfaces
{
    internal class DataAnalysisDef
    {
    }
}
