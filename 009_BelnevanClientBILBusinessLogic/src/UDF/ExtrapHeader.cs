/*
 * Builds year labels for periods projected from DS.lastexp, then appends the titles only when the
 * first title is non-empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class ExtrapHeader
    {
        public string[] expDates { get; private set; }

        public ExtrapHeader(DataStructure DS, bool CF, Titles toSuitable, int DIM)
        {
            var myDates = DS.lastexp;
            var per = DS.lenexp;
            List<string> listOfTitles = toSuitable.listOfTitles;
            // With CF set, the labels start one period after lastexp and run DIM periods; without
            // it, they start at lastexp. For example, 2020 with lenexp 12 and DIM 2 gives 2021,
            // 2022 with CF and 2020, 2021 without.
            var minMon = CF ? per : 0;
            var maxMon = CF ? DIM * per : (DIM - 1) * per;
            var expDateLabelsOnly = new List<string>();
            int i = minMon;
            while (i <= maxMon)
            {
                expDateLabelsOnly.Add(myDates.AddMonths(i).Year.ToString());
                i += per;
            }

            if (listOfTitles != null && listOfTitles.Count > 0 && !string.IsNullOrEmpty(listOfTitles[0]))
            {
                expDates = expDateLabelsOnly.Concat(listOfTitles).ToArray();
                return;
            }
            expDates = expDateLabelsOnly.ToArray();
        }
    }
}
