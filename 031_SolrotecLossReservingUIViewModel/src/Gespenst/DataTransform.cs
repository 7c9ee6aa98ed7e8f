/*
 * Moves the inputs and results of an MLE run between a HayneMLEAnalysis and the Parameterization,
 * SimulationOptions and result types. The two To methods read the analysis and the project
 * settings to build a parameterization and simulation options. The four From methods each expect
 * the caller to have filled the matching public fields first: Results; PlotData with NormPlotData
 * and BoxPlotData; Exhibits; or Header. They copy those onto Analysis, both as whole objects and
 * as named values through SetValue, with jagged matrices converted back by N_FromJaggedMatrix.
 * Analysis, CurrentPVM and CurrentSegment must be assigned before any call, and most methods throw
 * when the project or segment is missing.
 */
using System;
using RVMService;

namespace Solrotec.LossReserving.UI.ViewModel.Gespenst
{
    using Solrotec.LossReserving.UI.ViewModel.Model;
    using Utility;
    using System.Windows;

    using SyvaLio;
    using static Solrotec.LossReserving.UI.ViewModel.TableExtension;

    public class DataTransform
    {
        /// <summary>
        /// Input slots for the From methods. Set each one before calling the method that reads it,
        /// because those methods dereference these fields directly.
        /// </summary>
        public ParameterResults Results;
        public StandardExhibits Exhibits;
        public BasePlotData PlotData;
        public NormPlotData NormPlotData;
        public BoxPlotData BoxPlotData;
        public HeaderDates Header;


        public DataTransform()
        {

        }

        /// <summary>
        /// Read by the To methods and written by the From methods. It is never checked for null, so
        /// it must be set before any call.
        /// </summary>
        public HayneMLEAnalysis Analysis { get; set; }
        public ProjectViewModel CurrentPVM { get; set; }
        public Segment CurrentSegment { get; set; }


        /// <summary>
        /// Builds the parameterization from Analysis. The extended table type picks the numeric
        /// Analysis code: Severity gives 3, Frequency gives 4, and any other value is not set by
        /// this switch. The plain table type picks the two-letter Model code, so HayneMLE_CC gives
        /// "CC".
        /// </summary>
        public Parameterization ToMatlabMLEParameterization()
        {
            if (CurrentPVM == null || CurrentSegment == null)
                throw new Exception("Project and segment parameters are required to execute local serices");

            Parameterization retval = new Parameterization();
            switch (Analysis.TableTypeEx)
            {
                case eMethodTableTypesEx.Severity:
                    retval.Analysis = 3;
                    break;
                case eMethodTableTypesEx.Frequency:
                    retval.Analysis = 4;
                    break;
            }

            // Outliers flagged in the analysis table are sent as integers, reshaped into a jagged
            // matrix.
            retval.Outliers = Analysis.OutlierTable.GetOutliersAsInt().N_ToJaggedMatrix();

            // HeteroGrps and InformationMatrix are fixed and do not depend on the analysis.
            retval.HeteroGrps =
                NovusShapeConversions.N_NewJaggedMatrix<int>(10, 1, 0);
            retval.InformationMatrix = "E";

            switch (Analysis.TableType)
            {
                case eMethodTableTypes.HayneMLE_BQ:
                    retval.Model = "BQ";
                    break;
                case eMethodTableTypes.HayneMLE_CC:
                    retval.Model = "CC";
                    break;
                case eMethodTableTypes.HayneMLE_CL:
                    retval.Model = "CL";
                    break;
                case eMethodTableTypes.HayneMLE_HC:
                    retval.Model = "HC";
                    break;
            }

            return retval;
        }
        /// <summary>
        /// Takes the simulation count and percentiles from the project settings. Process and Seed
        /// are constants, so every call sends the same seed. TermStructure and Foutput are both
        /// sized by nExpoPeriods, and Foutput starts all false as a new bool array. CurrentPVM must
        /// be non-null here too, since its Settings are read directly.
        /// </summary>
        public SimulationOptions ToMatlabMLESimulationOptions()
        {
            return new SimulationOptions()
            {
                nSimulations = CurrentPVM.Settings.nSimulations,
                Percentiles = CurrentPVM.Settings.Percentiles,
                Process = true,
                Seed = 23987,
                TermStructure = NovusShapeConversions.N_NewJaggedMatrix<double>(CurrentPVM.Settings.nExpoPeriods, 1, double.NaN),
                Foutput = new bool[CurrentPVM.Settings.nExpoPeriods]
            };
        }

        /// <summary>
        /// Stores Results on Analysis and publishes its members under keys. Residuals and the
        /// triangle matrices go through N_FromJaggedMatrix, while A2A, its deviation, Aic, Bic, Mu
        /// and Sigma are stored as they are. Returns true whenever it completes; failures surface
        /// only as exceptions.
        /// </summary>
        public bool FromMatlabParameterResults()
        {
            if (CurrentPVM == null || CurrentSegment == null)
                throw new Exception("Project and segment parameters are required to execute local serices");

            Analysis.ParameterResults = Results;
            Analysis.SetValue("_ISPResiduals", Results.Residuals.N_FromJaggedMatrix());
            Analysis.SetValue("Fit.CumTriAdj", Results.CumTriAdj.N_FromJaggedMatrix());
            Analysis.SetValue("Fit.IncTriAdj", Results.IncTriAdj.N_FromJaggedMatrix());
            Analysis.SetValue("Fit.A2A", Results.A2A);
            Analysis.SetValue("Fit.StDevA2ADataO", Results.StDevA2ADataO);
            Analysis.SetValue("Fit.PredIncTri", Results.PredIncTri.N_FromJaggedMatrix());
            Analysis.SetValue("Aic", Results.Aic);
            Analysis.SetValue("Bic", Results.Bic);
            Analysis.SetValue("Mu", Results.Mu);
            Analysis.SetValue("Sigma", Results.Sigma);

            return true;
        }
        /// <summary>
        /// Stores the three plot objects on Analysis and publishes their members. These keys are
        /// unprefixed, so "PredIncTri" from PlotData sits beside the separate "Fit.PredIncTri"
        /// written by FromMatlabParameterResults. PlotData, NormPlotData and BoxPlotData must all
        /// be set.
        /// </summary>
        public bool FromMatlabPlotData()
        {
            if (CurrentPVM == null || CurrentSegment == null)
                throw new Exception("Project and segment parameters are required to execute local serices");

            Analysis.PlotData = PlotData;
            Analysis.NormPlotData = NormPlotData;
            Analysis.BoxPlotData = BoxPlotData;

            // plot data
            Analysis.SetValue("DevlPer", PlotData.DevlPer);
            Analysis.SetValue("ExpoPer", PlotData.ExpoPer);
            Analysis.SetValue("CalrPer", PlotData.CalrPer);
            Analysis.SetValue("PredIncTri", PlotData.PredIncTri);
            Analysis.SetValue("Residuals", PlotData.Residuals);
            Analysis.SetValue("MeanResidDevl", PlotData.MeanResidDevl);
            Analysis.SetValue("MeanResidExpo", PlotData.MeanResidExpo);
            Analysis.SetValue("MeanResidCalr", PlotData.MeanResidCalr);

            // norm plot data
            Analysis.SetValue("Line1", NormPlotData.Line1);
            Analysis.SetValue("Line2", NormPlotData.Line2);
            Analysis.SetValue("LineX", NormPlotData.LineX);
            Analysis.SetValue("LineY", NormPlotData.LineY);
            Analysis.SetValue("N", NormPlotData.N);
            Analysis.SetValue("PValue", NormPlotData.PValue);
            Analysis.SetValue("RSqr", NormPlotData.RSqr);

            // box plot data
            Analysis.SetValue("OutlierList", BoxPlotData.OutlierList.N_FromJaggedMatrix());
            Analysis.SetValue("PlotInfo", BoxPlotData.PlotInfo.N_FromJaggedMatrix());

            return true;
        }

        /// <summary>
        /// Publishes exhibit statistics under "Method_" keys, and histogram and density data under
        /// underscore-prefixed keys. Per-row statistics are converted from jagged matrices, while
        /// the Total values pass through unchanged.
        /// </summary>
        public bool FromMatlabStandardExhibitsResults()
        {
            if (CurrentPVM == null || CurrentSegment == null)
                throw new Exception("Project and segment parameters are required to execute local serices");

            Analysis.ExhibitData = Exhibits;
            Analysis.SetValue("Method_CashFlowsStats", Exhibits.CashFlowsStats.N_FromJaggedMatrix());
            Analysis.SetValue("Method_CashFlowsStatsTotal", Exhibits.CashFlowsStatsTotal);
            Analysis.SetValue("Method_MeanIncRec", Exhibits.MeanIncRec.N_FromJaggedMatrix());
            Analysis.SetValue("Method_MeanIncRecSqr", Exhibits.MeanIncRecSqr.N_FromJaggedMatrix());
            Analysis.SetValue("Method_LossRatioStats", Exhibits.LossRatioStats.N_FromJaggedMatrix());
            Analysis.SetValue("Method_LossRatioStatsTotal", Exhibits.LossRatioStatsTotal);
            Analysis.SetValue("Method_RunoffStats", Exhibits.RunoffStats.N_FromJaggedMatrix());
            Analysis.SetValue("Method_UnpaidPercentiles", Exhibits.UnpaidPercentiles.N_FromJaggedMatrix());
            Analysis.SetValue("Method_TVaR", Exhibits.TVaR.N_FromJaggedMatrix());
            Analysis.SetValue("Method_ReservesStats", Exhibits.ReservesStats.N_FromJaggedMatrix());
            Analysis.SetValue("Method_ReservesStatsTotal", Exhibits.ReservesStatsTotal);
            Analysis.SetValue("_HistFreq", Exhibits.HistFreq);
            Analysis.SetValue("_HistX", Exhibits.HistX);
            Analysis.SetValue("_KernDensity", Exhibits.KernDensity);

            return true;
        }

        /// <summary>
        /// Copies DevDate, AccDate and CalDate from Header onto Analysis, alongside the Header
        /// object itself.
        /// </summary>
        public bool FromMatlabLabelResults()
        {
            if (CurrentPVM == null || CurrentSegment == null)
                throw new Exception("Project and segment parameters are required to execute local serices");

            Analysis.DateHeaders = Header;
            Analysis.SetValue("DevDate", Header.DevDate);
            Analysis.SetValue("AccDate", Header.AccDate);
            Analysis.SetValue("CalDate", Header.CalDate);
            return true;
        }


    }
}
