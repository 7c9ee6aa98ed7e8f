/*
 * Marks which part of a table a cell belongs to: data, header or total row.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public enum TablePartType
    {
        Data,
        Header,
        TotalRow
    }
}
