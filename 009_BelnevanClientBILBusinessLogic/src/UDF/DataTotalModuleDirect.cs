/*
 * Sums a 1D array; empty gives 0, and any NaN gives NaN.
 */
using System.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public static class DataTotalModuleDirect
    {
        public static double Data(double[] dataToSum)
        {
            return dataToSum.Sum();
        }
    }
}
