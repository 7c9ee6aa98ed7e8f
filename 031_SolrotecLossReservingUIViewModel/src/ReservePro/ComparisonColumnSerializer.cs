/*
 * Saves and restores the settings of a comparison column: its catalog ID, the included reference
 * ultimates with their latest values keyed by RPID, and the average and weighted-average flags.
 * The constructor reads these from a live model's options. Serialize writes or reads them before
 * handing off to the base serializer. LookupMethod finds the model again by ID through
 * SegmentOwner. ConfigureReferences rebuilds SummaryReportOptions from the stored fields and
 * pushes them back into the model.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Newtonsoft.Json;
using Belnevan.Client.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
  internal class ComparisonColumnSerializer : FormulaDrivenUltimateSerializer
  {
    private int _id;
    private IDictionary<int, double[]> _referenceSources;
    private bool _average;
    private bool _weightedAverage;

    public ComparisonColumnSerializer(IMethodModel src, ISegment segment)
        :
        base(src, eDataObjectType.RpComparisonColumn, segment)
    {
      if (src != null)
      {
        _id = src.CatalogRef.RPID;
        LoadOptions(src as IComparisonModel);
      }
    }

    private void LoadOptions(IComparisonModel comparisonModel)
    {
      if (comparisonModel == null) return;
      var options = comparisonModel.GetOptions();
      // ToArray makes a separate array for each source. ToDictionary throws if two included
      // ultimates share the same RPID.
      _referenceSources = options.IncludedUltimates.ToDictionary(s => s.Ultimate.RPID, s => s.Latest.ToArray());
      _average = options.ShowAverage;
      _weightedAverage = options.ShowWeightedAverage;
    }

    protected override IMethodModel LookupMethod()
    {
      return SegmentOwner.GetInputModel(_id) as IMethodModel;
    }

    public override void Serialize(Serializer s, bool isLoading)
    {
      // When saving without a method, nothing is written at all. When loading, every key is read.
      if (!isLoading && !HasMethod()) return;

      s.Serialize(() => _id, "Id");
      // On save, a null source map is left out. On load, the key is always requested.
      if (isLoading || _referenceSources != null)
      {
        s.SerializeJson(() => _referenceSources, "Sources");
      }
      s.Serialize(() => _average, "Average");
      s.Serialize(() => _weightedAverage, "WeightedAverage");
      base.Serialize(s, isLoading);
    }

    protected override void ConfigureReferences(IMethodModel method)
    {
      var comparisonModel = method as IComparisonModel;
      // Without stored sources the model's current options stay as they are.
      if (comparisonModel == null || _referenceSources == null) return;
      var summaryReportOptions = new SummaryReportOptions
      {
        IncludedUltimates = _referenceSources.Select(kvp => new SelectedUltimate
        {
          Ultimate = new CatalogItemReference(kvp.Key, "", "", DataObjectType.RpUltimateColumn),
          Latest = kvp.Value.ToList()
        }).ToArray(),
        ShowAverage = _average,
        ShowWeightedAverage = _weightedAverage
      };
      comparisonModel.SetOptions(summaryReportOptions, false);
    }
  }
}
