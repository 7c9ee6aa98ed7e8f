/*
 * Converts data between the reserving project model and the RVMService request and response
 * objects used for a Hayne MLE analysis. The static loader and the two option builders assemble
 * the segment data, model parameterization and simulation options that are sent out. The
 * FromMatlab methods then copy returned parameter results, plot data, exhibits and date headers
 * into the Analysis view model's tables and graphs. The instance methods work from the base class
 * state CurrentPVM, CurrentSegment and Analysis, and each reads one of the base properties
 * Results, PlotData, NormPlotData, BoxPlotData, Exhibits or Header, so that property must be
 * filled before the matching call or a NullReferenceException follows.
 */
using System;
using Solrotec.LossReserving.UI.ViewModel.Model;
using SyvaLio;
using Belnevan.Client.Common;        // MatlabConfiguration

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
  public class HayneDataTransform : DataProcessorBase<HayneMLEAnalysis>
  {

    /// <summary>
    /// Static, so the project and segment are passed in rather than taken from base state; a null
    /// for either throws before any field is built.
    /// </summary>
    public static RVMService.SegmentData LoadMatlabSegmentData(Segment segment, ProjectViewModel project)
    {
      if (project == null || segment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      var segData = new RVMService.SegmentData();

      segData.Cclm_CumTri = segment.Data.ClosedClaims.DataPart.N_ToJaggedMatrix();
      segData.Rclm_CumTri = segment.Data.ReportedClaims.DataPart.N_ToJaggedMatrix();

      // Formats the as-of date as a two-digit month, a hyphen and a four-digit year, with no day
      // part.
      segData.AsOfDate = project.Settings.AsOfDateAsDateTime.ToString( "MM-yyyy" );
      segData.EarnedPremiums = segment.Data.Exposures.Col1Data.N_ToJaggedMatrix();
      segData.UltPremiums = segment.Data.Exposures.Col2Data.N_ToJaggedMatrix();
      segData.EarnedExposures = segment.Data.Exposures.Col3Data.N_ToJaggedMatrix();
      segData.ExposureType = project.Settings.ExpoType.Stochastic;
      segData.FirstExposurePeriodEndMonth = project.Settings.FirstExposurePeriodEndMonth;
      segData.FirstExposurePeriodYear = project.Settings.FirstExposurePeriodYear;
      segData.Incd_CumTri = segment.Data.IncurredData.CumIncdLoss.DataPart.N_ToJaggedMatrix();
      segData.LenDevlPeriods = project.Settings.LenDevlPeriods;
      segData.LenInitDevlPeriod = project.Settings.FirstDevelopmentMonth;
      segData.LenLastCalPeriod = project.Settings.LastDevPerOfLastExpoPer;
      segData.Paid_CumTri = segment.Data.PaidData.CumPaidLoss.DataPart.N_ToJaggedMatrix();
      segData.SegmentName = segment.Name;
      // Parses the exposure-period length setting case-insensitively against the enum member names
      // and sends the member's underlying integer; a string matching no member makes Enum.Parse
      // throw an ArgumentException.
      segData.LenExpoPeriods = (int)Enum.Parse( typeof( DevelopmentPeriodHelper.DevelopmentPeriodLengthValues ), project.Settings.LenExpoPeriods, true );
      segData.UltClm = segment.Data.UltimateClaimsAndLosses.Col1Data.N_ToJaggedMatrix();
      segData.UltLoss = segment.Data.UltimateClaimsAndLosses.Col2Data.N_ToJaggedMatrix();
      segData.UltExposures = segment.Data.Exposures.Col3Data.N_ToJaggedMatrix();
      // Written exposures and premiums are sized nExpoPeriods rows by one column and filled
      // entirely with NaN.
      segData.WrittenExposures = NovusShapeConversions.N_NewJaggedMatrix<double>( project.Settings.nExpoPeriods, 1, double.NaN );
      segData.WrittenPremiums = NovusShapeConversions.N_NewJaggedMatrix<double>( project.Settings.nExpoPeriods, 1, double.NaN );
      segData.Oclm_CumTri = NovusShapeConversions.N_NewJaggedMatrix<double>( 10, 10, double.NaN );
      
      // The one-based segment position is zero-padded to four digits, so index 0 gives "LOB0001"
      // and index 11 gives "LOB0012".
      segData.LobName = "LOB" + ( project.GetSegmentIndexFromUID( segment.UID ) + 1 ).ToString( "0000" );

      return segData;
    }

    /// <summary>
    /// Both switches set a field only for the listed enum values; any other table type leaves
    /// Analysis or Model at whatever the new Parameterization object holds.
    /// </summary>
    public override RVMService.Parameterization ToMatlabMLEParameterization()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      var parameterization = new RVMService.Parameterization();

      switch (Analysis.TableTypeEx)
      {
        case TableExtension.eMethodTableTypesEx.Severity:
          parameterization.Analysis = 3; 
          break;
        case TableExtension.eMethodTableTypesEx.Frequency:
          parameterization.Analysis = 4; 
          break;
      }
      // Outlier flags from the analysis table are sent as an integer jagged matrix, while the
      // heterogeneity groups below are a fixed 10-by-1 matrix of zeros.
      parameterization.Outliers = Analysis.OutlierTable.GetOutliersAsInt().N_ToJaggedMatrix(); 
      parameterization.HeteroGrps = NovusShapeConversions.N_NewJaggedMatrix<int>( 10, 1, 0 );
      parameterization.InformationMatrix = "E";
      switch (Analysis.TableType)
      {
        case TableExtension.eMethodTableTypes.HayneMLE_BQ:
          parameterization.Model = "BQ"; break;
        case TableExtension.eMethodTableTypes.HayneMLE_CC:
          parameterization.Model = "CC"; break;
        case TableExtension.eMethodTableTypes.HayneMLE_CL:
          parameterization.Model = "CL"; break;
        case TableExtension.eMethodTableTypes.HayneMLE_HC:
          parameterization.Model = "HC"; break;
      }

      parameterization.EnableExtrapTail = "No";
      parameterization.EnableTFCaps = "No"; 
      parameterization.EnableTFDist = "No"; 
      parameterization.TFDist = "None";

      return parameterization;
    }

    /// <summary>
    /// Fills defaults from the project's own settings first, then lets a non-null settings argument
    /// override the seed and the discount choice; with a null argument the fixed seed is used and
    /// DiscountRate is not assigned here.
    /// </summary>
    public override RVMService.SimulationOptions ToMatlabMLESimulationOptions(ProjectSettings settings)
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      var simOpts = new RVMService.SimulationOptions();

      simOpts.nSimulations = CurrentPVM.Settings.nSimulations;
      simOpts.Percentiles = CurrentPVM.Settings.Percentiles;
      simOpts.Process = true;
      simOpts.Seed = 23987;
      simOpts.TermStructure = NovusShapeConversions.N_NewJaggedMatrix<double>( CurrentPVM.Settings.nExpoPeriods, 1, double.NaN );
      simOpts.Foutput = CurrentPVM.Settings.GetFoutput();
      simOpts.JobShortName = GetJobShortName();
      simOpts.EnableDiscountRate = "No";

      if (settings != null)
      {
        simOpts.Seed = settings.Seed;
        simOpts.EnableDiscountRate = settings.EnDiscRate;

        // Both comparisons ignore case and both always run inside this branch, so EnDiscRateValues
        // needs at least three entries; a match on entry 1 uses the flat rate, and any other
        // choice sends zero.
        if (String.Compare( settings.EnDiscRate, settings.EnDiscRateValues[1], true ) == 0)
          simOpts.DiscountRate = settings.DiscountRate; 
        else
          simOpts.DiscountRate = 0; 

        if (String.Compare( settings.EnDiscRate, settings.EnDiscRateValues[2], true ) == 0)       // "Term Structure"
          simOpts.TermStructure = settings.TermDiscountVM.TermStructure.DoubleMatrixFromString().N_ToJaggedMatrix();
      }

      return simOpts;
    }

    private string GetJobShortName()
    {
      var i = 0;
      for (; i < CurrentPVM.Segments.Count; i++)
      {
        if (CurrentPVM.Segments[i] == CurrentSegment )
          break;
      }

      // Plain string concatenation: no path separator is inserted between the Hayne data directory
      // and the project name.
      var name = MatlabConfiguration.HayneDataDir + CurrentPVM.Name;
      return name;
    }

    public override bool FromMatlabParameterResults()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      // Keeps the whole results object on the analysis, then spreads its arrays over the residual,
      // fit and normality views.
      Analysis.ParameterResults = Results;

      Analysis.Residuals.DataPart = Results.Residuals.N_FromJaggedMatrix();
      Analysis.FitViewModel.DataPart1 = Results.CumTriAdj.N_FromJaggedMatrix();
      Analysis.FitViewModel.DataPart2 = Results.IncTriAdj.N_FromJaggedMatrix();
      // A2A is copied into an array two slots longer with NaN in the new slots, which then take
      // the model AIC and BIC; for a 9-entry A2A the result has 11 entries, with AIC at index 9
      // and BIC at index 10.
      Analysis.FitViewModel.DataPart3 = Results.A2A.N_ReDim(Results.A2A.Length + 2, double.NaN);
      Analysis.FitViewModel.DataPart3[Analysis.FitViewModel.DataPart3.Length - 2] = Results.ModelAic;
      Analysis.FitViewModel.DataPart3[Analysis.FitViewModel.DataPart3.Length - 1] = Results.ModelBic;
      Analysis.FitViewModel.DataPart4 = Results.StDevA2ADataO;
      Analysis.FitViewModel.DataPart5 = Results.PredIncTri.N_FromJaggedMatrix();

      Analysis.NormalityAndBoxPlot.Aic = Results.Aic;
      Analysis.NormalityAndBoxPlot.Bic = Results.Bic;
      Analysis.NormalityAndBoxPlot.Mu = Results.Mu;
      Analysis.NormalityAndBoxPlot.Sigma = Results.Sigma;

      return true;
    }

    public override bool FromMatlabPlotData()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      Analysis.PlotData = PlotData;
      Analysis.NormPlotData = NormPlotData;
      Analysis.BoxPlotData = BoxPlotData;

      // Passes the development, exposure and calendar period axes, the predicted incremental
      // triangle, the residuals and the three per-axis residual means to the residual graph in one
      // call.
      Analysis.ResidualsGraph.UpdateData(PlotData.DevlPer, PlotData.ExpoPer, PlotData.CalrPer, PlotData.PredIncTri,
        PlotData.Residuals, PlotData.MeanResidDevl, PlotData.MeanResidExpo, PlotData.MeanResidCalr);

      Analysis.NormalityAndBoxPlot.Line1 = NormPlotData.Line1;
      Analysis.NormalityAndBoxPlot.Line2 = NormPlotData.Line2;
      Analysis.NormalityAndBoxPlot.LineX = NormPlotData.LineX;
      Analysis.NormalityAndBoxPlot.LineY = NormPlotData.LineY;
      Analysis.NormalityAndBoxPlot.N = NormPlotData.N;
      Analysis.NormalityAndBoxPlot.PValue = NormPlotData.PValue;
      Analysis.NormalityAndBoxPlot.RSqr = NormPlotData.RSqr;

      // Box-plot outliers and plot info arrive as jagged matrices and are converted back to the
      // grid form the normality view holds.
      Analysis.NormalityAndBoxPlot.OutlierList = BoxPlotData.OutlierList.N_FromJaggedMatrix();
      Analysis.NormalityAndBoxPlot.PlotInfo = BoxPlotData.PlotInfo.N_FromJaggedMatrix();

      return true;
    }

    /// <summary>
    /// Unlike the other FromMatlab methods, any exception here, including the missing project or
    /// segment check, is caught and reported as false; assignments made before the failure stay in
    /// place.
    /// </summary>
    public override bool FromMatlabStandardExhibitsResults()
    {
      try
      {
        if (CurrentPVM == null || CurrentSegment == null)
        {
          throw new Exception("Project and segment parameters are required to execute local serices");
        }

        Analysis.ExhibitData = Exhibits;

        Analysis.CashFlow.DataPart = Exhibits.CashFlowsStats.N_FromJaggedMatrix();
        Analysis.CashFlow.DataPartTotal = Exhibits.CashFlowsStatsTotal;
        Analysis.IncrementalsTriangle.DataPartMean = Exhibits.MeanIncRec.N_FromJaggedMatrix();
        // The mean of the squared incremental values is stored in the view's DataPartStd slot.
        Analysis.IncrementalsTriangle.DataPartStd = Exhibits.MeanIncRecSqr.N_FromJaggedMatrix();
        Analysis.LossRatioTable.DataPart = Exhibits.LossRatioStats.N_FromJaggedMatrix();
        Analysis.LossRatioTable.DataPartTotal = Exhibits.LossRatioStatsTotal;
        Analysis.RunOff.DataPart = Exhibits.RunoffStats.N_FromJaggedMatrix();
        // The run-off total is taken from the run-off totals.
        Analysis.RunOff.DataPartTotal = Exhibits.RunoffStatsTotal;
        Analysis.UnpaidTable.DataPartPerc = Exhibits.UnpaidPercentiles.N_FromJaggedMatrix();
        // The unpaid table receives percentiles, TVaR, the reserve statistics and their total as
        // four separate parts.
        Analysis.UnpaidTable.DataPartTVar = Exhibits.TVaR.N_FromJaggedMatrix();
        Analysis.UnpaidTable.DataPart = Exhibits.ReservesStats.N_FromJaggedMatrix();
        Analysis.UnpaidTable.DataPartTotal = Exhibits.ReservesStatsTotal;
        Analysis.UltimatesTable.DataPart = Exhibits.UltimateStats.N_FromJaggedMatrix();
        Analysis.UltimatesTable.DataPartTotal = Exhibits.UltimateStatsTotal;
        // Histogram frequencies, their x positions and the kernel density are passed to the unpaid
        // graph as they arrive.
        Analysis.UnpaidGraph.HistFreq = Exhibits.HistFreq;
        Analysis.UnpaidGraph.HistX = Exhibits.HistX;
        Analysis.UnpaidGraph.KernDensity = Exhibits.KernDensity;
      }
      catch
      {
        return false;
      }

      return true;
    }

    public override bool FromMatlabLabelResults()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      Analysis.DateHeaders = Header;

      // Besides storing the header, pushes the development, accident and calendar date labels into
      // the residual graph.
      Analysis.ResidualsGraph.UpdateDates(Header.DevDate, Header.AccDate, Header.CalDate);

      return true;
    }

  }
}
