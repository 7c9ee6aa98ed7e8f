/*
 * Maps a row and column, row first, to a background index number.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface IProvideCellBackground
    {
        int BackGroundIndex(int rowIndex, int columnIndex);
    }
}
