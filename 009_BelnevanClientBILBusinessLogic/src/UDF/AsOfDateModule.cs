/*
 * Returns the month-end of the first exposure month advanced by lenDev times (numDev − 1) months;
 * for example March 2015 with 4 periods of 12 gives 31 March 2018.
 */
using System;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public static class AsOfDateModule
    {
        public static DateTime AsOfDate(int firstExpMo, int firstExpYr, int numDev, int lenDev)
        {
            var begexp = new DateTime(firstExpYr, firstExpMo, DateTime.DaysInMonth(firstExpYr, firstExpMo));
            var lastexp = begexp.AddMonths(lenDev * (numDev - 1));
            return lastexp;
        }
    }
}
