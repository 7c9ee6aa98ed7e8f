using System;
using System.Linq;
using RVMService;


namespace RVMService
{
    /// <summary>
    ///  Types of analysis available to calculate rates of
    /// </summary>
    public enum AnalysisType
    {
        /// <summary>
        /// Total loss at each point
        /// </summary>
        Loss,

        /// <summary>
        /// loss divided by exposure for each point
        /// </summary>
        LossCost,

        /// <summary>
        /// Predicted loss divided by premium for each point
        /// </summary>
        LossRatio,
        
        /// <summary>
        /// Loss divided by frequency for each point
        /// </summary>
        Severity,
        
        /// <summary>
        /// Frequency for each point
        /// </summary>
        Frequency
    }



    /// <summary>
    /// Output of a fit; the triangle members follow the same row and column layout as the input
    /// cumulative triangle.
    /// </summary>
    public struct ParameterResults
    {
        public double[][] CumTriAdj;
        public double[][] IncTriAdj;
        public double[] A2A;
        public double[][] Covariance;
        public double[][] LinkRatios;

        public double[] StDevA2ADataO;
        public double[][] Residuals;
        public double[][] PredIncTri;
        public double[][] PredIncVar;

        public double Aic;
        public double Bic;

        public double ModelAic;
        public double ModelBic;

        public double N;
        public double DoF;
        public double ScaleParameter;
        public double Mu;
        public double Sigma;

        public double[] RelativeRange;
        public double[] RelativeStDev;

        public double[] ExtrapCumMean;
        public double[] ExtrapExtMean;


    }

    /// <summary>
    /// These are flattened arrays; ExpoPer, DevlPer and CalrPer give each residual's coordinates by
    /// position.
    /// </summary>
    public struct BasePlotData
    {
        public double[] ExpoPer;
        public double[] DevlPer;
        public double[] CalrPer;
        public double[] Residuals;
        public double[] PredIncTri;

        public double[] MeanResidDevl;
        public double[] MeanResidExpo;
        public double[] MeanResidCalr;
    }

    public struct BoxPlotData
    {
        public double[][] PlotInfo;
        public double[][] OutlierList;
    }

    public struct StandardExhibits
    {
        public double[][] ReservesStats;
        public double[] ReservesStatsTotal;

        public double[][] CashFlowsStats;
        public double[] CashFlowsStatsTotal;

        public double[][] RunoffStats;
        public double[] RunoffStatsTotal;

        public double[][] LossRatioStats;
        public double[] LossRatioStatsTotal;
        public double[] Ultimate;
        public double[][] UltimateStats;
        public double[] UltimateStatsTotal;
        public double[][] MeanIncRec;
        public double[][] MeanIncRecSqr;
        public double[][] TVaR;
        public double[][] UnpaidPercentiles;
        public double[] HistFreq;
        public double[] HistX;
        public double[] KernDensity;
    };

    /// <summary>
    /// Holds the discount factor tables returned by CalcDiscountFactors.
    /// </summary>
    public struct Discounting
    {
        public double[][] LRDiscFactors;
        public double[][] RCDiscFactors;
        public double[][] DiscFactors;

    };
    
    public struct CoreResiduals
    {
        public double[][] Residuals;
    };

    public struct CoreTriangle
    {
        public double[][] CumTriAdj;
        public double[][] IncTriAdj;
        public double[] A2A;
        public double[][] LinkRatios;
        public double[][] Covariance;
        public double[] StDevA2AData;
        public double[][] PredIncTri;
        public double[][] PredIncVar;
    };

    public struct CorrelationResults
    {
        public double[][] CorrelationMatrix;

        public double[][] CorrelationPVal;

        /// <summary>
        /// The degrees of freedom are needed to read the p-values in CorrelationPVal.
        /// </summary>
        public int CorrelationDoF;
    };

    /// <summary>
    /// Describes RVM return status as well as corresponding messages to help diagnose errors in a parameterization.
    /// </summary>
    public struct RVMStatus
    {
        /// <summary>
        /// Indicates some error in the test, if true
        /// </summary>
        public bool StatusFlag;

        /// <summary>
        /// Descriptive message about where the error occurred and what might resolve it
        /// </summary>
        public string StatusMessage;
    };

    public struct NormPlotData
    {
        public double[] Line1;
        public double[] Line2;
        public double[] LineX;
        public double[] LineY;
        public double N;
        public double PValue;
        public double RSqr;
    }

    public struct HeaderDates
    {
        public double[] DevDate;
        public double[] AccDate;
        public double[] CalDate;
        public double[] CshDate;
        public double[] RunDate;

        public String DateTimeFormat;
        public string AsOfDate;
        public double[][] AccCal;

    }


    /// <summary>
    /// Describes which generalized linear model distribution type to use when simulating.  Note that normal
    /// distributions allow for negative values.
    /// </summary>
    public enum GLMDist
    {
        /// <summary>
        /// A discrete probability distribution that expresses the probability of a given number of events 
        /// occurring in a fixed interval of time and/or space if these events occur with a known average 
        /// rate and independently of the time since the last event. 
        /// </summary>
        poisson,


        /// <summary>
        /// Unlike the other distributions, normal allows negative simulated values.
        /// </summary>
        normal,
        gamma,
        binomial,
        inverse_gaussian
    };

    /// <summary>
    /// Describes which Generalized Linear Model link function to use when simulating.  Log values must be nonzero.
    /// </summary>
    public enum GLMLink
    {
        /// <summary>
        /// The log link needs values that are not zero.
        /// </summary>
        log,
        id,
        inv,
        ll,
        cll,
        logit,
        probit,
        p
    };

    public enum ExpoTypes
    {
        AccidentPeriod,

        PolicyPeriod
    }

    public enum MethodName
    {
        CL,

        BF,

        CC,

        BQ,

        HC
    }


    /// <summary>
    /// Associates an option with which type of sampling should be used when simulating.
    /// </summary>
    public enum SamplingOptions
    {
        /// <summary>
        /// Indicates no sampling should be selected.
        /// </summary>
        none,

        /// <summary>
        /// Resample from residual vector
        /// </summary>
        residuals,

        /// <summary>
        /// Resample from normal distribution clipped to residual vector range
        /// </summary>
        normal_fit,

        /// <summary>
        /// Resample from normal distribution
        /// </summary>
        normal_pv,

        /// <summary>
        /// Resample from gamma distribution
        /// </summary>
        gamma_pv,

        /// <summary>
        /// Resample from lognormal distribution
        /// </summary>
        lognormal_pv
    }

}

    /// <summary>
    /// Interface to RVM calculations.
    /// </summary>
    public interface IRVM
    {
        /// <summary>
        /// Each calculation is offered both with an out status and with a returned status; the two
        /// forms should stay equivalent.
        /// </summary>
        void calcCorrelation(out RVMStatus ds, out CorrelationResults CorrResults, string ResidCorrMethod, CoreResiduals[] ResidualArray);

        RVMStatus calcCorrelation(out CorrelationResults CorrResults, string ResidCorrMethod, CoreResiduals[] ResidualArray);

        HeaderDates setDates(SegmentData sd);

        HeaderDates setDates(SegmentData sd, Parameterization di);

        /// <summary>
        /// Turns a tagged string into a jagged matrix.
        /// </summary>
        double[][] tag2mat(string inString);


        /// <summary>
        /// Applies the named two-argument function elementwise; overloads take a matrix, a vector
        /// or a scalar on either side.
        /// </summary>
        double[][] binfun(string fcn, double[][] inmat1, double[][] inmat2);


        double[][] binfun(string fcn, double[] inmat1, double[][] inmat2);

        double[][] binfun(string fcn, double[][] inmat1, double[] inmat2);

        double[][] binfun(string fcn, double inmat1, double[][] inmat2);

        double[][] binfun(string fcn, double[][] inmat1, double inmat2);



        double[] binfun(string fcn, double[] inmat1, double[] inmat2);

        double[] binfun(string fcn, double inmat1, double[] inmat2);

        double[] binfun(string fcn, double[] inmat1, double inmat2);

        double[][] unafun(string fcn, double[][] inmat);

        double[] unafun(string fcn, double[] inmat);


        /// <summary>
        /// Computes average age-to-age factors, A2U cumulative factors and link ratios; clnyears
        /// limits the number of latest diagonals, and outliers are flagged in OutlierTri.
        /// </summary>
        void LinkRatioAverage(out double[] A2A,
            out double[] A2U,
            out double[][] LinkRatios,
            double[][] CumTri,
            int[][] CalPerMat,
            int[][] OutlierTri,
            int clnyears,
            bool finalone);

        double[] LinkRatioAverage(out double[] A2U,
            out double[][] LinkRatios,
             double[][] CumTri,
            int[][] CalPerMat,
            int[][] OutlierTri,
            int clnyears,
            bool finalone);

        void LinkRatioAverage(out double[] A2A,
            out double[] A2U,
            out double[][] LinkRatios,
            double[][] CumTri,
            int[][] CalPerMat,
            int[][] OutlierTri,
            int clnyears);


        /// <summary>
        /// Shortest overload, with no outlier triangle and no diagonal limit.
        /// </summary>
        void LinkRatioAverage(out double[] A2A,
            out double[] A2U,
            out double[][] LinkRatios,
            double[][] CumTri,
            int[][] CalPerMat);


        void MackLadderRes(out double[][] A2A,
      out double[][] A2U,
            out double[][] PredIncTri,
            out double[][] StDevA2AData,
            out double[][] StDevA2ADataO,
            double[][] CalPerMat,
            double[][] CumTri,
            double[][] OutlierTri,
            int clnyears
            );


        double[][] ApplyPaidPattern2Incd( double[][] ProjcIncIncd,
            double[][] ProjIncPaid);

        void ApplyPaidPattern2Incd(out double[][] AdjProjIncPaid,
            out double[][] PaidPattern,
            double[][] ProjcIncIncd,
            double[][] ProjIncPaid);

        void ChainLadderRes(out double[] A2A,
            out double[] A2U,
            out double[][] PredIncTri,
            out double[][] UnsPearsonRes,
            out double[][] StDevA2AData,
            out double[][] StDevA2ADataO,
            out double[][] hatInv,
            double[][] CalPerMat,
            double[][] CumTri,
            int[][] OutlierTri,
            int clnyears);

        /// <summary>
        /// Fits and returns residuals and related statistics for one segment and one
        /// parameterization.
        /// </summary>
        ParameterResults CalcResiduals(SegmentData sLob, Parameterization sT, double[][] EarnedExposures, double[][] DiagFactors, double[][] UltPremiums);


        RVMStatus CalcOdpResiduals(
            out CoreResiduals Residuals,
            SegmentData sLob,
            Parameterization sT);

        void CalcOdpResiduals(out RVMStatus stat, 
            out CoreResiduals Residuals,
            SegmentData sLob,
            Parameterization sT);


        void MackMethod(out double[][] MackLR,
            out double[][] MackCV,
            out double[][] MackStd,
            out double MackLR_Total,
            out double MackCV_Total,
            out double MackStd_Total,
            Parameterization sT,
            SegmentData sLob,
            double[][] UltPremiums);


        /// <summary>
        /// Builds the design matrix from a mask saying which triangle cells are present.
        /// </summary>
        bool[][] CalcFullDesignMatrix(bool[][] TriMatrix);

        double[][] CalcAdjHat(double[][] PredIncTri,
            double[][] CalPerMat,
            double[][]UnsPearsonRes);

        void CalcAdjHat(out double[][] HatMatrix, 
            double[][] PredIncTri,
            double[][] CalPerMat,
            double[][] UnsPearsonRes);

        /// <summary>
        /// Simulates nIter iterations for one segment; the result is a 3D array of sampled
        /// incremental triangles, one per iteration.
        /// </summary>
        void SimChunk(

           out double[][][] SampledIncTri3d,
           out double[][] RandomTailFactor,
           out double[][] TFStdSum,
           out double[] TFStdN,
            out double[][] TFStdSumSq,

            SimulationOptions sProject,
            SegmentData sLob,
            int nIter,
            String lobName,
            String methodName,
            bool bfReuseApriori
            );

        double[][][] SimChunk(
            out double[][] RandomTailFactor,
            out double[][] TFStdSum,
            out double[] TFStdN,
            out double[][] TFStdSumSq,

            SimulationOptions sProject,
            SegmentData sLob,
            int nIter,
            String lobName,
            String methodName,
            bool bfReuseApriori
            );

        double[][][] SimChunk(
            SimulationOptions sProject,
            SegmentData sLob,
            int nIter,
            String lobName,
            String methodName,
            bool bfReuseApriori
            );
        /// <summary>
        /// Derives the calendar period matrices from inmat; the NoNAN outputs hold the same
        /// matrices with NaN cells replaced.
        /// </summary>
        double[][] getCalPer(out double CurrPer,
            out double[][] calPerMatNoNAN,
            out double[][] calPerMatOrigNoNAN,
            double[][] inmat,
            int ratio);

        /// <summary>
        /// Primary interface to RVM analytics via XML input and output.
        /// </summary>
        /// <param name="xmlIn">Properly formatted XML input to RVM; may have RVMResults appended.</param>
        /// <param name="s">Indicates type of run: OOP, OOPSimulation, MackFit, MLEFit, MLESimulation.</param>
        string RunService(String xmlIn, string s);


        void calcBaseGraph(out BasePlotData pd,
            out NormPlotData nd,
            out BoxPlotData bx,
            ParameterResults dr,
            SegmentData db);

        void calcBaseGraph(out BasePlotData pd,
            ParameterResults dr,
            SegmentData db);

        void calcBaseGraph(out BasePlotData pd,
            out NormPlotData nd,
            ParameterResults dr,
            SegmentData db);

        BasePlotData calcBaseGraph(
                       ParameterResults dr,
            SegmentData db);



        /// <summary>
        /// Fit results come back in dr, and rvmds reports whether the fit failed.
        /// </summary>
        void MackFit(out RVMStatus rvmds,
            out ParameterResults dr,
            SegmentData si,
            Parameterization di);

        

        RVMStatus MackFit(out ParameterResults dr,
            SegmentData si,
            Parameterization di);

        void MleFit(out RVMStatus rvmds,
            out ParameterResults dr,
            SegmentData si,
            Parameterization di);

        RVMStatus MleFit(out ParameterResults dr,
            SegmentData si,
            Parameterization di);

        void MleFit(out RVMStatus rvmds,
            out ParameterResults dr,
            out double[][] trix,
            SegmentData si,
            Parameterization di);

        RVMStatus MleFit(out ParameterResults dr,
            out double[][] trix,
            SegmentData si,
            Parameterization di);

        void MleFit(out RVMStatus rvmds,
            out ParameterResults dr,
            out double[][] trix,
            out double[][] expox,
            SegmentData si,
            Parameterization di);

        RVMStatus MleFit(out ParameterResults dr,
            out double[][] trix,
            out double[][] expox,
            SegmentData si,
            Parameterization di);

        /// <summary>
        /// Simulation uses the fitted results dr, so MleFit must run first with the same segment
        /// and parameterization.
        /// </summary>
        void MleSimulate(out RVMStatus rvmds,
            out StandardExhibits se,
            ParameterResults dr,
            SegmentData si,
            Parameterization di,
            SimulationOptions bi);

        RVMStatus MleSimulate(out StandardExhibits se,
            ParameterResults dr,
            SegmentData si,
            Parameterization di,
            SimulationOptions bi);

        /// <summary>
        /// Builds discount factors from the segment's data.
        /// </summary>
        Discounting CalcDiscountFactors(SegmentData si);

    };
