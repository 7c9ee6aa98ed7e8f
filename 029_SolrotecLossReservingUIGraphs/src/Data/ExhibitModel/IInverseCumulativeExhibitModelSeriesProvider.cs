using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel
{
    /// <summary>
    /// The series of an exhibit drawn as ratios to ultimate (percent of ultimate), each starting
    /// at zero.
    /// </summary>
    public interface IInverseCumulativeExhibitModelSeriesProvider : IExhibitModelSeriesProvider, ISupportsFirstZero
    {
    }
}
