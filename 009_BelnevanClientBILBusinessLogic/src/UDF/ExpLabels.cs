/*
 * Builds one year label per exposure period by advancing DS.begexp in steps of DS.lenexp months,
 * then appends the given titles.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class ExpLabels
    {
        public string[] ExposureLabelsWithTitles { get; private set; }

        public ExpLabels(DataStructure DS, Titles toSuitable)
        {
            var per = DS.lenexp;
            var maxMonth = DS.lenexp * DS.numexp - 1;
            var startDate = DS.begexp;
            List<string> listOfTitles = toSuitable.listOfTitles;
            var expDateLabelsOnly = new List<string>();
            int i = 0;
            // Offsets below lenexp·numexp give exactly numexp labels; periods shorter than a year
            // repeat the same year, so quarterly periods give 2015 four times.
            while (i <= maxMonth)
            {
                expDateLabelsOnly.Add(startDate.AddMonths(i).Year.ToString());
                i += per;
            }
            ExposureLabelsWithTitles = expDateLabelsOnly.Concat(listOfTitles).ToArray();
        }
    }
}
