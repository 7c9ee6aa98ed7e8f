using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces
{
    /// <summary>
    /// The box-and-whisker series of an exhibit: one box (quartiles, whiskers, median) per
    /// development column.
    /// </summary>
    public interface IBoxWhiskerDataModelAdapter : ITDataAdapter<IExhibitModel, BoxWhiskerItem>
    {
    }
}
