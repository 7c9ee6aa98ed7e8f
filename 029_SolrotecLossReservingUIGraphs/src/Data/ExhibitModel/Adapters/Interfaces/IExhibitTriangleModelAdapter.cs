using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces
{
    /// <summary>
    /// A row of an exhibit's triangle block; its points can be excluded from the statistics.
    /// </summary>
    public interface IExhibitTriangleModelAdapter : IExhibitDataModelAdapter, ISupportsExclude
    {
    }
}
