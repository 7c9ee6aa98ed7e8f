using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters
{
    /// <summary>
    /// A series of an input triangle, shown cumulative or incremental.
    /// </summary>
    public interface IInputModelAdapter : ITDataAdapter<IInputModel, double>, ISupportsExclude
    {
        bool AsCumulative { get; set; }
    }
}
