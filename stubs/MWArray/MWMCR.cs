// Stand-in for the MATLAB runtime's MathWorks.MATLAB.NET.Utility.MWMCR (the engine can't be had):
// the runtime instance that evaluates a component's compiled M-functions. Only the members 011
// calls. It evaluates the M-functions written in CompilationArchive.cs; any other name fails
// with a clear error.
using System;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    public class MWMCR
    {
        /// <summary>The stand-in needs no application-level start-up, so it is always ready.</summary>
        public static bool MCRAppInitialized
        {
            get { return true; }
        }

        /// <summary>The archive path and stream are not read: the stand-in has no compiled archive.</summary>
        public MWMCR(string componentId, string ctfPath, Stream ctfStream, bool isLibrary)
        {
        }

        public MWArray EvaluateFunction(string functionName, params MWArray[] argsIn)
        {
            return EvaluateFunction(1, functionName, argsIn)[0];
        }

        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn)
        {
            return CompilationArchive.Evaluate(functionName, numArgsOut, argsIn);
        }

        public void EvaluateFunction(string functionName, int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
        {
            argsOut = EvaluateFunction(numArgsOut, functionName, argsIn);
        }

        /// <summary>The stand-in opens no figure windows, so there is nothing to wait for.</summary>
        public void WaitForFiguresToDie()
        {
        }
    }
}
