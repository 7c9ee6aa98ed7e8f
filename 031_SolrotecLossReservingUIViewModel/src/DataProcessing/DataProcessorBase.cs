/*
 * Holds the state one analysis run shares between its steps: the segment data to send, the result
 * objects unpacked from a data bag, and the analysis those results are copied into. A caller sets
 * CurrentPVM, CurrentSegment, Analysis and the segment data, and takes the ToMatlab* requests from
 * the subclass. It then calls LoadResults before the FromMatlab* methods, which read the public
 * result fields.
 */
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
  public abstract class DataProcessorBase<T>
  {
    /// <summary>
    /// Null until SetSegmentData runs; ToMatlabSegmentData returns it as stored.
    /// </summary>
    RVMService.SegmentData _segData;

    public T Analysis  { get; set; }

    public ProjectViewModel CurrentPVM { get; set; }
    public Segment CurrentSegment { get; set; }

    public string SegmentName
    {
      get
      {
        if (CurrentSegment != null)
          return CurrentSegment.Name;
        return string.Empty;
      }
    }

    public RVMService.ParameterResults Results;
    public RVMService.StandardExhibits Exhibits;
    public RVMService.BasePlotData PlotData;
    public RVMService.NormPlotData NormPlotData;
    public RVMService.BoxPlotData BoxPlotData;
    public RVMService.HeaderDates Header;

    /// <summary>
    /// Every field is overwritten on each call, because the callee must assign an out argument, so
    /// a key missing from the bag never leaves an earlier result in place.
    /// </summary>
    public void LoadResults(IDataBag results)
    {
      results.TryGetObject("BasePlot", out PlotData);
      results.TryGetObject("NormPlot", out NormPlotData);
      results.TryGetObject("BoxPlot", out BoxPlotData);
      results.TryGetObject("Labels", out Header);
      results.TryGetObject("Parameters", out Results);
      results.TryGetObject("Exhibits", out Exhibits);
    }

    public void SetSegmentData( RVMService.SegmentData segData )
    {
      _segData = segData;
    }

    public RVMService.SegmentData ToMatlabSegmentData()
    {
      return _segData;
    }

    public abstract RVMService.Parameterization ToMatlabMLEParameterization();

    public abstract RVMService.SimulationOptions ToMatlabMLESimulationOptions(ProjectSettings settings);

    public abstract bool FromMatlabParameterResults();
    public abstract bool FromMatlabPlotData();
    public abstract bool FromMatlabStandardExhibitsResults();
    public abstract bool FromMatlabLabelResults();
  }
}
