namespace Solrotec.Prism.Interfaces
{
    /// <summary>
    /// The metadata of a ViewExport: the region the view is shown in.
    /// </summary>
    public interface IViewRegionRegistration
    {
        string RegionName { get; }
    }
}
