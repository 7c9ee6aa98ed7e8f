/*
 * Fills a yDim-long array with development ages starting at DS.begdev and stepping by DS.lendev,
 * up to yDim times lendev; for example begdev 12, lendev 12 and yDim 3 give 12, 24, 36.
 */
namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class DevAgeIncremTable
    {
        public int[] devAgeIncremTable { get; private set; }

        public DevAgeIncremTable(DataStructure DS, int yDim)
        {
            var maxAge = yDim * DS.lendev;                                          // Ultimate age
            var maxIncol = maxAge/DS.lendev;
            devAgeIncremTable = new int[maxIncol];
            int j = DS.begdev;
            int i = 0;
            while (j <= maxAge)
            {
                devAgeIncremTable[i] = j;
                j = j + DS.lendev;
                i += 1;
            }
        }
    }
}
