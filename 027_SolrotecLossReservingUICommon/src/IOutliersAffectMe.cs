/*
 * Exposes outliers as a two-dimensional array of doubles.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface IOutliersAffectMe
    {
        double[,] GetOutliers();
    }
}
