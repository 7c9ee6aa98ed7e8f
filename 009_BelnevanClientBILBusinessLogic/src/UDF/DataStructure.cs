/*
 * Derives a triangle's calendar layout from its period counts and lengths: month-end exposure
 * dates, development ages in months with their age-to-age labels, and period numbers 1 to numDev.
 * The constructor fills every property at once. IsValidTriangle, LossTriangle and the label
 * classes read these properties.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class DataStructure
    {
        public int numexp { get; private set; }
        public int numdev { get; private set; }
        public int lenexp { get; private set; }
        public int lendev { get; private set; }
        public int begdev { get; private set; }
        public int lastdev { get; private set; }
        public DateTime begexp { get; private set; }
        public DateTime lastexp { get; private set; }
        public DateTime asofdate { get; private set; }
        public int[] devAges { get; private set; }
        public string[] devAgeToAgeLabels { get; private set; }
        public Vector<DateTime> expDates { get; private set; }
        public DateTime[] expDatesDisplay { get; private set; }
        public int[] perNo { get; private set; }

        public DataStructure(int numDev, int numExp, int lenDev, int lenExp, int begDev, int firstExpMo, int firstExpYr, int lastCalMo, DateTime asOfDate)
        {
            begexp = new DateTime(firstExpYr, firstExpMo, DateTime.DaysInMonth(firstExpYr, firstExpMo));
            lastexp = begexp.AddMonths(lenExp * (numExp - 1));
            // Age of the last column when the final calendar period may be partial; for example
            // lenDev 12, numDev 10, begDev 12 and lastCalMo 6 give 96 + 12 + 6 = 114.
            lastdev = lenDev * (numDev - 2) + begDev + Math.Min(lenDev, lastCalMo);
            var maxMonth = lenExp * numExp - 1;

            var expDateArray = new DateTime[numExp];
            int month = 0;
            int k = 0;
            // Offsets 0, lenExp, … up to lenExp·numExp − 1 give exactly numExp dates; for example
            // lenExp 12 and numExp 3 give offsets 0, 12 and 24.
            while (month <= maxMonth)
            {
                // AddMonths keeps the day number where it can, so a start of 30 June gives 30
                // December rather than a month end.
                expDateArray[k] = begexp.AddMonths(month);
                month += lenExp;
                k++;
            }

            var maxAge = (numDev - 1) * lenDev + begDev;
            var maxColInd = (maxAge - begDev) / lenDev + 1;
            var ageToAgeLabels = new string[maxColInd];
            var ages = new int[maxColInd];
            int age = begDev;
            int col = 0;
            // numDev ages from begDev; for example begDev 12, lenDev 12 and numDev 10 give 12 to
            // 120, labelled "12-24" through "120-ult.".
            while (age <= maxAge)
            {
                ages[col] = age;
                if (age < maxAge)
                    ageToAgeLabels[col] = string.Format("{0}-{1}", age, age + lenDev);
                else
                    ageToAgeLabels[col] = string.Format("{0}-ult.", age);
                age += lenDev;
                col++;
            }

            numexp = numExp;
            numdev = numDev;
            lenexp = lenExp;
            lendev = lenDev;
            begdev = begDev;
            // The time of day is dropped so that exact date comparisons against the computed
            // evaluation dates can match.
            asofdate = asOfDate.Date;
            devAges = ages;
            devAgeToAgeLabels = ageToAgeLabels;
            expDates = VectorModule.Generic.ofArray<DateTime>(expDateArray);
            expDatesDisplay = expDateArray;
            perNo = Enumerable.Range(1, numDev).ToArray();
        }
    }
}
