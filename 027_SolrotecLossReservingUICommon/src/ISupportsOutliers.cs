/*
 * Holds a settable outlier table used as its data source.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface ISupportsOutliers
    {
        IOutlierTable DataSource { get; set; }
    }
}
