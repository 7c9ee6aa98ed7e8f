/*
 * Decides whether the entry at index is the "all prior" row: the model's axis must report
 * HasAllPrior, the index must be 0 and the adapter must not be mapped to a column.
 */
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;

using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  internal static class Helper
  {
    public static bool HasAllPrior(IDataAdapter adapter, int index)
    {
      // The axis is taken from the first model type that matches and has a non-null axis (input,
      // then exhibit, then method model); if none matches, the null result fails the == true test.
      if (((adapter.SourceModel as IInputModel)?.ExposureAxis?.HasAllPrior ??
          (adapter.SourceModel as IExhibitModel)?.ExposureAxis?.HasAllPrior ??
          (adapter.SourceModel as IMethodModel)?.Axis?.HasAllPrior) == true)
        if (index == 0 && adapter.MappedToColumn == null)
          return true;
      return false;
    }
  }
}
