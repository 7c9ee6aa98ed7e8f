/*
 * Wraps the input string as an MWArray, runs LossReserving's Aggregation on it, and returns the
 * result as text.
 */
using Compilation;
using MathWorks.MATLAB.NET.Arrays;

namespace CompilationService
{
    public static class CompilationAggregator
    {
        public static string RunAggregation(string input)
        {
            var lossReserving = new LossReserving();
            MWArray result = lossReserving.Aggregation((MWArray)input);
            return result.ToString();
        }
    }
}
