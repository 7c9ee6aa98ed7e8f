using System;

namespace Prirebex.Model.Interface
{
    public interface IAbsoluteAxis : IDateAxis
    {
        /// <summary>
        /// Offset of the row's start period on the axis.
        /// </summary>
        int GetStartOffset(int row);

        DateTime GetStartDate(int row); 

        /// <summary> 
        /// Gets total number of historic months in the axis: i.e. how many consective months at start there were of loss date .   
        /// </summary>
        int TotalMonths { get; }

        /// <summary> 
        /// Gets valuation day provided as a last day of the last historic month of this axis.
        /// These axes are not enlargable intentionally and don't assume any future valuation day.
        /// </summary>
        DateTime ValuationDate { get; }

        /// <summary>
        /// All rows of an axis are numbered starting from zero.
        /// It represents a relative number of a row in the table.
        /// This method provides a concrete row number  the last historic day of that row.
        /// </summary>  
        DateTime GetPeriodEnd(int row);
    }

}
