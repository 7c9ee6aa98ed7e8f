/*
 * Lets a Prism region manager be assigned to or read from an object.
 */
namespace Solrotec.LossReserving.UI.Common
{
    using global::Prism.Regions;

    public interface IRegionManagerAware
    {
        IRegionManager RegionManager { get; set; }
    }
}
