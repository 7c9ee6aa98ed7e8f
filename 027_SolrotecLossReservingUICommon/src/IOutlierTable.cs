namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// A table of outlier marks (see ISupportsOutliers).
    /// </summary>
    public interface IOutlierTable
    {
    }
}
