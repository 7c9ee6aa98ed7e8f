using System;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IExportable
    {
        string SegmentName { get; }
        Segment SegmentOwner { get; }
        string TopLeftCorner { get; }
        string[] RowHeaderPart { get; }
        object[] ColumnHeaderPart { get; }
        /// <summary>
        /// Returns a copy of the data block, so the caller may change it without touching the
        /// segment's own values.
        /// </summary>
        double[,] CloneDataPart();
        string[] PostTotalDataRowHeaderPart { get; }
        /// <summary>
        /// Returns a copy of the rows shown below the total row, which carry the labels in
        /// PostTotalDataRowHeaderPart.
        /// </summary>
        double[,] ClonePostTotalDataPart();

        /*
        *  The exportable data is a 2D representation of a segment's triangle. 
        *  This method returns a 2D object array representing the format of each
        *  cell in the exportable data in Excel.
        *  
        */
        string[,] GetCellFormatForExcel();

        /*
        *  Returns an array of formats, where each element in the array represents the 
        *  format of a column in the exportable data. If total row of the exportable data
        *  is visible, then the format of the total row is also returned 
        */
        string[] GetTotalCellFormatForExcel();

        /*
        *  The exportable data is a 2D representation of a segment's triangle. 
        *  This method returns a 2D object array representing the format of each
        *  cell in the PostData portion in Excel. Typically used for column data.
        *  
        */
        string[,] GetPostDataCellFormatForExcel();

        /// <summary>
        /// Gives the row of the exported block that holds the values from GetInterpolatedAges.
        /// </summary>
        int GetInterpolatedAgesRowIndex();

        string[] GetInterpolatedAges();

        /*
         * Some cells won't be included for calculation. Those exact same cells
         * show up as excluded in report, and show up as highlight in exhibit.
         * This object Array represent a AxB triangle, with each cell indicate
         * if that should be excluded or not.
         */
        bool[,] GetExcludedFactors();

        /// <summary>
        /// Has the same shape as GetExcludedFactors, with one flag per cell of the triangle.
        /// </summary>
        bool[,] GetSelected();
    }

    public interface IExportableProvider
    {
        IExportable GetExportable();
    }
}
