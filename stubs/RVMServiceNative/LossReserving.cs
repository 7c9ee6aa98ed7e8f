// Stand-in for RVMServiceNative.LossReserving, the native API of the compiled MATLAB RVM engine
// (RVMServiceNative.dll), which can't be had. It has the 22 functions 018 calls, in the native
// form void F(int numArgsOut, ref object[] argsOut, object[] argsIn); outputs come back as MWArray
// values that MWArray.ConvertToNativeTypes turns into the RVMService types.
// MackFit, calcBaseGraph and setDates compute their results from the input (MackModel.cs). Every
// other function (MleFit, MleSimulate, RunService, ...) needs the engine and fails with a clear error.
using System;
using System.Linq;
using MathWorks.MATLAB.NET.Arrays;
using RVMService;

namespace RVMServiceNative
{
    public class LossReserving
    {
        public void MackFit(int numArgsOut, ref object[] argsOut, object[] argsIn)
        {
            var results = MackModel.Fit((SegmentData)argsIn[0], (Parameterization)argsIn[1]);
            argsOut = Outputs(numArgsOut, new RVMStatus { StatusFlag = true, StatusMessage = string.Empty }, results);
        }

        public void calcBaseGraph(int numArgsOut, ref object[] argsOut, object[] argsIn)
        {
            MackModel.Graphs((ParameterResults)argsIn[0], (SegmentData)argsIn[1], out var basePlot, out var normPlot, out var boxPlot);
            argsOut = Outputs(numArgsOut, basePlot, normPlot, boxPlot);
        }

        public void setDates(int numArgsOut, ref object[] argsOut, object[] argsIn)
        {
            argsOut = Outputs(numArgsOut, MackModel.Dates((SegmentData)argsIn[0]));
        }

        /// <summary>
        /// Each function from here on throws NotSupportedException and leaves argsOut unchanged,
        /// whereas a class built by MATLAB Compiler SDK runs the MATLAB function of that name in
        /// the MATLAB Runtime.
        /// </summary>
        public void calcCorrelation(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(calcCorrelation)); }
        public void tag2mat(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(tag2mat)); }
        public void binfun(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(binfun)); }
        public void unafun(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(unafun)); }
        public void LinkRatioAverage(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(LinkRatioAverage)); }
        public void MackLadderRes(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(MackLadderRes)); }
        public void ApplyPaidPattern2Incd(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(ApplyPaidPattern2Incd)); }
        public void ChainLadderRes(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(ChainLadderRes)); }
        public void CalcResiduals(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(CalcResiduals)); }
        public void CalcOdpResiduals(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(CalcOdpResiduals)); }
        public void MackMethod(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(MackMethod)); }
        public void CalcFullDesignMatrix(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(CalcFullDesignMatrix)); }
        public void CalcAdjHat(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(CalcAdjHat)); }
        public void SimChunk(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(SimChunk)); }
        public void getCalPer(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(getCalPer)); }
        public void RunService(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(RunService)); }
        public void MleFit(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(MleFit)); }
        public void MleSimulate(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(MleSimulate)); }
        public void CalcDiscountFactors(int numArgsOut, ref object[] argsOut, object[] argsIn) { throw NeedsEngine(nameof(CalcDiscountFactors)); }

        /// <summary>The first numArgsOut results, each wrapped as the runtime hands it back.</summary>
        private static object[] Outputs(int numArgsOut, params object[] results)
        {
            if (numArgsOut < 1 || numArgsOut > results.Length)
                throw new ArgumentOutOfRangeException(nameof(numArgsOut), "The engine function gives 1 to " + results.Length + " outputs, not " + numArgsOut + ".");
            return results.Take(numArgsOut).Select(r => (object)new MWObjectArray(r)).ToArray();
        }

        private static NotSupportedException NeedsEngine(string function)
        {
            return new NotSupportedException("RVM engine function '" + function + "' needs the compiled MATLAB engine (RVMServiceNative), which this stand-in does not have.");
        }
    }
}
