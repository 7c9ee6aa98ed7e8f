using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class PercentCols
    {
        public string[] colHeaders { get; private set; }

        /// <summary>
        /// Titles come first. 0.25 becomes "25%".
        /// </summary>
        public PercentCols(double[] y, Titles toSuitable)
        {
            // Convert array of (percent) doubles to array of strings with percent sign
            IEnumerable<string> listOfDevToUltWithPctSign = y.Select(n => string.Format("{0}%", n * 100.0));

            IEnumerable<string> headers = toSuitable.listOfTitles.Concat(listOfDevToUltWithPctSign);
            colHeaders = headers.ToArray();
        }
    }
}
