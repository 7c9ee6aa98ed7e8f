/*
 * Supplies number formatting per cell, addressed column first, then row.
 */
using System.Globalization;

namespace Solrotec.LossReserving.UI.Common
{
    public interface INumberFormatInfoProvider
    {
        NumberFormatInfo GetCellNumberFormatInfo(int column, int row);
    }
}
