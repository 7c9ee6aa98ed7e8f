/*
 * Builds the service requests for a Mack analysis and copies its diagnostics back into the Mack
 * view model. LoadMatlabSegmentData packs a segment's triangles and exposures and can blank the
 * first exposure period. The parameterization is read from the analysis's diagnostic and
 * tail-factor options, and the simulation options come from CurrentPVM's settings. After
 * LoadResults, the FromMatlab* methods fill the diagnostics tables and graphs, while the standard
 * exhibits step copies nothing.
 */
using System;
using System.Linq;
using Solrotec.LossReserving.UI.ViewModel.Model;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
  public class MackDataTransform : DataProcessorBase<Mack>
  {

    public static RVMService.SegmentData LoadMatlabSegmentData( Segment segment, ProjectViewModel project )
    {
      if (project == null || segment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      // When this option is set, the first row of every triangle and the first entry of each
      // exposure and ultimate column are set to NaN below.
      var firstIncAllopt = project.Settings.IsFirstExpPerIncAllPrior;

      var segData = new RVMService.SegmentData();

      segData.Cclm_CumTri = segment.Data.ClosedClaims.DataPart.N_ToJaggedMatrix();
      segData.Rclm_CumTri = segment.Data.ReportedClaims.DataPart.N_ToJaggedMatrix();

      DateTime date = new DateTime();
      // DateTime.Parse reads the settings string with the current culture and throws
      // FormatException when it cannot; the result is sent as a two-digit month, a dash and a
      // four-digit year.
      date = DateTime.Parse(project.Settings.AsOfDate);
      segData.AsOfDate = date.ToString( "MM-yyyy" );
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
      segData.LenExpoPeriods = (int)Enum.Parse( typeof( DevelopmentPeriodHelper.DevelopmentPeriodLengthValues ), project.Settings.LenExpoPeriods, true);
      segData.UltClm = segment.Data.UltimateClaimsAndLosses.Col1Data.N_ToJaggedMatrix();
      segData.UltLoss = segment.Data.UltimateClaimsAndLosses.Col2Data.N_ToJaggedMatrix();
      segData.UltExposures = segment.Data.Exposures.Col3Data.N_ToJaggedMatrix();
      segData.WrittenExposures = NovusShapeConversions.N_NewJaggedMatrix<double>( project.Settings.nExpoPeriods, 1, double.NaN );
      segData.WrittenPremiums = NovusShapeConversions.N_NewJaggedMatrix<double>( project.Settings.nExpoPeriods, 1, double.NaN );
      segData.Oclm_CumTri = NovusShapeConversions.N_NewJaggedMatrix<double>( 10, 10, double.NaN );

      // Segment index plus one, padded to four digits: index 0 gives LOB0001.
      segData.LobName = "LOB" + (project.GetSegmentIndexFromUID(segment.UID) + 1).ToString("0000");

      if (firstIncAllopt == true)
      {
        // Row 0 of each jagged triangle is the first exposure period; GetLength(0) on that
        // one-dimensional row is its length, so every cell of that row is blanked.
        for (var i = 0; i < segData.Incd_CumTri[0].GetLength(0); i++)
          segData.Incd_CumTri[0][i] = double.NaN;
        for (var i = 0; i < segData.Paid_CumTri[0].GetLength(0); i++)
          segData.Paid_CumTri[0][i] = double.NaN;
        for (var i = 0; i < segData.Cclm_CumTri[0].GetLength(0); i++)
          segData.Cclm_CumTri[0][i] = double.NaN;
        for (var i = 0; i < segData.Rclm_CumTri[0].GetLength(0); i++)
          segData.Rclm_CumTri[0][i] = double.NaN;
        // Exposure and ultimate columns hold one value per period, so only element [0][0] is
        // cleared.
        segData.EarnedPremiums[0][0] = double.NaN;
        segData.UltPremiums[0][0] = double.NaN;
        segData.EarnedExposures[0][0] = double.NaN;
        segData.UltClm[0][0] = double.NaN;
        segData.UltLoss[0][0] = double.NaN;
        segData.UltExposures[0][0] = double.NaN;
        segData.WrittenExposures[0][0] = double.NaN;
        segData.WrittenPremiums[0][0] = double.NaN;

      }
      return segData;
    }

    public override RVMService.Parameterization ToMatlabMLEParameterization()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local serices");
      }

      var parameterization = new RVMService.Parameterization();

      // Boolean options become 0/1 flags: exposure adjustment sets Analysis, and the zero-residual
      // option sets ResZero below.
      parameterization.Analysis = Analysis.Diagnostics.DiagnosticOptions.EnableExpoAdjP ? 1 : 0;
      parameterization.ChainLatestN = Analysis.Diagnostics.DiagnosticOptions.ChainLatestNP;
      // Decay factor and the maximum, mean and minimum tail factors are read from columns 9, 6, 1
      // and 5 of the tail factors table.
      parameterization.DecayFactor = Analysis.Diagnostics.TailFactorsTable.ColData9;

      // With extrapolation years disabled the service gets 0.0 rather than the stored count.
      if (Analysis.Diagnostics.TailFactorOptions.ExtrapNYears_Enabled)
      {
        parameterization.ExtrapNYears = Analysis.Diagnostics.TailFactorOptions.ExtrapNYears;
      }
      else
      {
        parameterization.ExtrapNYears = 0.0;
      }
      
      // Heterogeneity groups and outliers are fixed zero matrices, 10 by 1 and 10 by 10.
      parameterization.HeteroGrps = NovusShapeConversions.N_NewJaggedMatrix<int>( 10, 1, 0 );
      parameterization.InformationMatrix = "E";
      parameterization.Model = "Mack";
      parameterization.Outliers = NovusShapeConversions.N_NewJaggedMatrix<int>( 10, 10, 0 );
      parameterization.TFMax = Analysis.Diagnostics.TailFactorsTable.ColData6;
      parameterization.TFMean = Analysis.Diagnostics.TailFactorsTable.ColData1;
      parameterization.TFMin = Analysis.Diagnostics.TailFactorsTable.ColData5;
      // The three switches are turned into text by SpecialConversions.ToYesOrNo.
      parameterization.EnableExtrapTail = SpecialConversions.ToYesOrNo(Analysis.Diagnostics.TailFactorOptions.EnableExtrapTail);
      parameterization.EnableTFCaps = SpecialConversions.ToYesOrNo(Analysis.Diagnostics.TailFactorOptions.EnableTFCaps);
      parameterization.EnableTFDist = SpecialConversions.ToYesOrNo(Analysis.Diagnostics.TailFactorOptions.EnableTFDist);
      parameterization.TFDist = Analysis.Diagnostics.TailFactorOptions.TFDist;
      parameterization.ResZero = Analysis.Diagnostics.DiagnosticOptions.EnableResZeroP ? 1 : 0;

      return parameterization;
    }

    /// <summary>
    /// Values come from CurrentPVM's settings, which must be set; the seed stays at 23987 and the
    /// term structure is a NaN column with one row per exposure period.
    /// </summary>
    public override RVMService.SimulationOptions ToMatlabMLESimulationOptions(ProjectSettings settings)
    {
      var simOpts = new RVMService.SimulationOptions();

      simOpts.nSimulations = CurrentPVM.Settings.nSimulations;
      simOpts.Percentiles = CurrentPVM.Settings.Percentiles;
      simOpts.Process = true;
      simOpts.Seed = 23987;
      simOpts.TermStructure = NovusShapeConversions.N_NewJaggedMatrix<double>( CurrentPVM.Settings.nExpoPeriods, 1, double.NaN );
      simOpts.Foutput = CurrentPVM.Settings.GetFoutput();

      return simOpts;
    }

    public override bool FromMatlabParameterResults()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local services");
      }

      // Reads the Results loaded by LoadResults and spreads it across the diagnostics views.
      Analysis.Diagnostics.ResidualRelativitiesGraph.RelativeRange = Results.RelativeRange;
      Analysis.Diagnostics.ResidualRelativitiesGraph.RelativeStDev = Results.RelativeStDev;
      Analysis.Diagnostics.ResidualsTable.DataPart = Results.Residuals.N_FromJaggedMatrix();
      Analysis.Diagnostics.NormalityGraph.Aic = Results.Aic;
      Analysis.Diagnostics.NormalityGraph.Bic = Results.Bic;
      Analysis.Diagnostics.NormalityGraph.Mu = Results.Mu;
      Analysis.Diagnostics.NormalityGraph.Sigma = Results.Sigma;
      Analysis.Diagnostics.StandardDeviationTable.DataPart1 = Results.StDevA2ADataO;
      Analysis.Diagnostics.LinkRatiosAndAverages.DataPart = Results.LinkRatios.N_FromJaggedMatrix();
      // A2A is transposed into a matrix for the volume-weighted averages; Resize runs after both
      // link ratio parts are set, so it sees the new data.
      Analysis.Diagnostics.LinkRatiosAndAverages.VolWtdAverage = Results.A2A.N_ToMatrixWithTranspose();
      Analysis.Diagnostics.LinkRatiosAndAverages.Resize();
      Analysis.Diagnostics.ExtrapolationTable.Row1Data = Results.ExtrapExtMean;
      Analysis.Diagnostics.ExtrapolationTable.Row2Data = Results.ExtrapCumMean;

      return true;
    }

    public override bool FromMatlabPlotData()
    {
      if (CurrentPVM == null || CurrentSegment == null)
      {
        throw new Exception("Project and segment parameters are required to execute local services");
      }

      // The box plot outliers and plot info go onto the normality graph along with its lines, so
      // PlotData, NormPlotData and BoxPlotData must all be loaded.
      Analysis.Diagnostics.ResidualGraph.UpdateData(PlotData.DevlPer, PlotData.ExpoPer, PlotData.CalrPer, PlotData.PredIncTri,
        PlotData.Residuals, PlotData.MeanResidDevl, PlotData.MeanResidExpo, PlotData.MeanResidCalr);
      
      Analysis.Diagnostics.NormalityGraph.Line1 = NormPlotData.Line1;
      Analysis.Diagnostics.NormalityGraph.Line2 = NormPlotData.Line2;
      Analysis.Diagnostics.NormalityGraph.LineX = NormPlotData.LineX;
      Analysis.Diagnostics.NormalityGraph.LineY = NormPlotData.LineY;
      Analysis.Diagnostics.NormalityGraph.N = NormPlotData.N;
      Analysis.Diagnostics.NormalityGraph.PValue = NormPlotData.PValue;
      Analysis.Diagnostics.NormalityGraph.RSqr = NormPlotData.RSqr;

      Analysis.Diagnostics.NormalityGraph.OutlierList = BoxPlotData.OutlierList.N_FromJaggedMatrix();
      Analysis.Diagnostics.NormalityGraph.PlotInfo = BoxPlotData.PlotInfo.N_FromJaggedMatrix();

      return true;
    }

    public override bool FromMatlabStandardExhibitsResults()
    {
      // Only the null check runs; Exhibits stays on this object and nothing is copied into the
      // analysis.
      if( CurrentPVM == null || CurrentSegment == null )
      {
        throw new Exception( "Project and segment parameters are required to execute local serices" );
      }

      return true;
    }

    public override bool FromMatlabLabelResults()
    {
      if( CurrentPVM == null || CurrentSegment == null )
      {
        throw new Exception( "Project and segment parameters are required to execute local serices" );
      }

      Analysis.Diagnostics.ResidualGraph.UpdateDates( Header.DevDate, Header.AccDate, Header.CalDate);
      // DevAge is the development dates cast element by element to int.
      Analysis.Diagnostics.ResidualRelativitiesGraph.DevAge = Header.DevDate.Select(d => (int) d).ToArray();

      return true;
    }

  }
}
