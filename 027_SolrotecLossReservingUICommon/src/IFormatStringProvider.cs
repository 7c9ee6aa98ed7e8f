/*
 * Per-cell lookups for a format string, red text and decorations, taking column before row, unlike
 * IGridDataSource.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
    public interface IFormatStringProvider
    {
        bool UseCellFormatString { get; }

        string GetCellFormatString(int column, int row);
        bool GetHasRedForeground(int column, int row);
        TextDecorationCollection GetTextDecoration(int column, int row);
    }
}
