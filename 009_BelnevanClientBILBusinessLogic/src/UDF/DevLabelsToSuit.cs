using System;
using System.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class DevLabelsToSuit
    {
        public int[] devs { get; private set; }

        public DevLabelsToSuit(DataStructure DS, int len)
        {
            var xdev = DS.begdev;
            var per = DS.lendev;
            var maxDev = (DS.numdev - (1 + len)) * per + xdev;    
            // Clamped to 0, so a len that leaves no ages gives an empty array. Steps use lendev.
            var count = Math.Max(0, (maxDev - xdev) / per + 1);
            devs = new int[count];
            int j = xdev;
            int i = 0;
            while (j <= maxDev)
            {
                devs[i] = j;
                j = j + per;
                i += 1;
            }
        }
    }
}
