/*
 * Gathers the parts of one exported table (segment description lines, title, headers, numeric
 * data, totals and post-data rows) into arrays, along with the row offset at which each part
 * begins. Build stores the exported object and derives SegmentName and SegmentInfo from its owning
 * segment. It then calls the subclass's SetDataParts, and Render records whether that call
 * finished without throwing. Inside SetDataParts, subclasses use the protected helpers to fill the
 * table name, row headers, NaN/infinity flags and row offsets. Most of these helpers read parts
 * that must already be set, so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Microsoft.Office.Interop.Excel;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder
{
    public abstract class ExcelPartsBuilder
    {
        /// <summary>
        /// The object being exported, set by Build and read by the segment and table-name helpers;
        /// only Table and IExportable instances yield an owning segment, any other object is
        /// treated as having none.
        /// </summary>
        internal object _novusObject;

        /// <summary>
        /// Subclasses fill the data parts and offsets here; any exception thrown from it is caught
        /// by Build and turns Render off instead of propagating.
        /// </summary>
        protected abstract void SetDataParts();

        internal eDataObjectType _objectType { get; set; }
        internal string _tablePath { get; set; }

        /// <summary>
        /// True only when SetDataParts returned normally during the last Build.
        /// </summary>
        internal bool Render { get; set; }

        internal string Title { get; set; }

        /// <summary>
        /// A single column with one row per non-empty description line of the owning segment, or
        /// null when there are none.
        /// </summary>
        internal string[,] SegmentInfo { get; set; }

        internal string[] TopLeft { get; set; }

        internal string[] ColumnHeaders { get; set; }

        internal string[,] RowHeaders { get; set; }

        internal int[,] PreData { get; set; }

        internal double[,] Data { get; set; }

        internal double[] DataTotals { get; set; }

        internal double[,] PostData { get; set; }

        internal string[] TableName { get; set; }

        internal string[] PostTotalRowHeaders { get; set; }

        internal string[,] DataAsString { get; set; }

        internal string TotalRowHeader { get; set; }

        /// <summary>
        /// These row offsets are filled only by the SetupRowsOffset helpers; each part is placed
        /// below the one before it, starting from row 1.
        /// </summary>
        internal int TitleRowOffset { get; set; }
        internal int SegmentInfoOffset { get; set; }
        internal int TopLeftRowOffset { get; set; }
        internal int ColumnHeadersRowOffset { get; set; }
        internal int RowHeadersRowOffset { get; set; }
        internal int PreDataRowOffset { get; set; }
        internal int DataRowOffset { get; set; }
        internal int DataTotalsRowOffset { get; set; }
        internal int PostDataRowOffset { get; set; }

        internal bool IsDataPartForUserInput { get; set; }
        internal bool[,] IsDataCellForUserInput { get; set; }

        internal bool IsPostDataPartForUserInput { get; set; }
        internal bool[,] IsPostDataCellForUserInput { get; set; }

        internal bool CanDataPartHaveNaNInfinity { get; set; }
        /// <summary>
        /// Same shape as the data part passed to GetNaNInfinity_OnDataPartCells; a true entry marks
        /// a NaN or infinite value.
        /// </summary>
        internal bool[,] IsDataCellNaNInfinity { get; set; }

        internal bool CanDataTotalsPartHaveNaNInfinity { get; set; }
        internal bool[] IsDataTotalsCellNaNInfinity { get; set; }

        internal bool CanPostDataPartHaveNaNInfinity { get; set; }
        internal bool[,] IsPostDataCellNaNInfinity { get; set; }

        internal string SegmentName { get; set; }

        public string[,] DataCellFormats { get; set; }

        public string[,] TotalDataCellFormats { get; set; }

        public string[,] PostDataCellFormats { get; set; }

        public object NovusObject
        {
            get { return _novusObject; }
        }

        protected ExcelPartsBuilder()
        {

        }

        /// <summary>
        /// SegmentName and SegmentInfo are set before SetDataParts runs so subclasses can rely on
        /// them, for example through SegmentInfoLength in the offset helpers; exceptions from
        /// SetupSegmentInfo are not caught here.
        /// </summary>
        public void Build(object theNovusObject)
        {
            _novusObject = theNovusObject;
            SegmentName = string.Empty;

            SetupSegmentInfo();

            try
            {
                // Any failure inside SetDataParts is absorbed: the message is not passed on, and
                // the only visible result is Render being false.
                SetDataParts();
                Render = true;
            }
            catch (Exception ex)
            {
                var ssdsd = ex.Message;
                Render = false;
            }
        }

        /// <summary>
        /// With no owning segment, SegmentName becomes "Aggregation" and SegmentInfo stays null;
        /// otherwise the lines are added in a fixed order (company, business unit, the two
        /// descriptions, as-of date), skipping empty ones.
        /// </summary>
        private void SetupSegmentInfo()
        {
            Segment owner = null;
            if (_novusObject is Table)
            {
                owner = ((Table)_novusObject).SegmentOwner;
            }
            else if (_novusObject is IExportable)
            {
                owner = ((IExportable)_novusObject).SegmentOwner;
            }
            var segmentInfoList = new List<string>();
            if (owner == null)
            {
                SegmentName = "Aggregation";
            }
            else
            {
                // The raw owner name is passed through a shared utility rather than used directly;
                // SetupTableName, by contrast, uses the raw name.
                SegmentName = Belnevan.Client.Common.Utilities.MakeValidSegmentName(owner.Name);

                if (!string.IsNullOrEmpty(owner.Model.CompanyName))
                {
                    segmentInfoList.Add(owner.Model.CompanyName);
                }
                if (!string.IsNullOrEmpty(owner.BusinessUnit))
                {
                    segmentInfoList.Add(owner.BusinessUnit);
                }
                if (!string.IsNullOrEmpty(owner.Description))
                {
                    segmentInfoList.Add(owner.Description);
                }
                if (!string.IsNullOrEmpty(owner.Description2))
                {
                    segmentInfoList.Add(owner.Description2);
                }
                string asOfDateString = owner.ProjectSettings?.AsOfDate;
                if (!string.IsNullOrEmpty(asOfDateString))
                {
                    try
                    {
                        // Parsing and the month-name format both follow the current culture; a
                        // string that fails to parse is added as-is by the catch below, so one
                        // line is always produced for a non-empty date.
                        DateTime asOfDate = DateTime.Parse(asOfDateString);
                        string tmp = "Evaluated as of " + asOfDate.ToString("MMMM d, yyyy");
                        segmentInfoList.Add(tmp);
                    }
                    catch (Exception)
                    {
                        segmentInfoList.Add(asOfDateString);
                    }
                }
            }

            // The list is copied into an n-by-1 array so the lines occupy one column, one per row.
            if (segmentInfoList.Count > 0)
            {
                SegmentInfo = new string[segmentInfoList.Count, 1];
                for (var i = 0; i < segmentInfoList.Count; i++)
                {
                    SegmentInfo[i, 0] = segmentInfoList[i];
                }
            }
            else SegmentInfo = null;
        }

        /// <summary>
        /// By default the title is just _tablePath; subclasses can override this to build a
        /// different title.
        /// </summary>
        protected virtual string SetupTitle()
        {
            return _tablePath;
        }

        /// <summary>
        /// Produces a one-element array holding "Owner_Type", or just the object type name when the
        /// owner name is empty; a Table without an owning segment counts as empty.
        /// </summary>
        protected void SetupTableName()
        {
            string ownerName = string.Empty;
            if (_novusObject is Table)
            {
                ownerName = ((Table)_novusObject).SegmentOwner == null ? string.Empty : ((Table)_novusObject).SegmentOwner.Name;
            }
            else if (_novusObject is IExportable)
            {
                ownerName = ((IExportable)_novusObject).SegmentName;
            }
            if (ownerName == string.Empty)
                TableName = new string[] { _objectType.ToString() };
            else
                TableName = new string[] { ownerName + "_" + _objectType.ToString() };
        }

        /// <summary>
        /// Must run after DataTotals, TotalRowHeader, PostData and PostTotalRowHeaders are set,
        /// because it sizes and fills from them; a null argument leaves RowHeaders unchanged.
        /// Example: 3 headers, totals present and 2 post-total headers give 6 rows in that order.
        /// </summary>
        protected void SetupRowHeaders(string[] rowHeaders)
        {
            var i = 0;
            if (rowHeaders == null)
                return;
            var rowCountPostTotalRowHeaders = DataTotals == null ? rowHeaders.GetLength(0) : rowHeaders.GetLength(0) + 1;

            // PostTotalRowHeaders must be non-null whenever PostData is set, or this line throws.
            if (PostData != null)
                rowCountPostTotalRowHeaders += PostTotalRowHeaders.GetLength(0);

            RowHeaders = (string[,])Array.CreateInstance(typeof(string), rowCountPostTotalRowHeaders, 1);
            foreach (string rh in rowHeaders)
            {
                RowHeaders.SetValue(rh, i++, 0);
            }
            if (DataTotals != null)
            {
                RowHeaders.SetValue(TotalRowHeader, i++, 0);
            }

            if (PostData != null)
            {
                foreach (var postTotalRH in PostTotalRowHeaders)
                {
                    RowHeaders.SetValue(postTotalRH, i++, 0);
                }
            }
        }

        /// <summary>
        /// Sets the permission flag and builds a flag grid matching dataPart's dimensions; unlike
        /// the two helpers below it takes the array as an argument instead of reading Data.
        /// </summary>
        protected void GetNaNInfinity_OnDataPartCells(double[,] dataPart)
        {
            this.CanDataPartHaveNaNInfinity = true;
            IsDataCellNaNInfinity = (bool[,])Array.CreateInstance(typeof(bool), dataPart.GetLength(0), dataPart.GetLength(1));

            for (var iRow = 0; iRow < dataPart.GetLength(0); iRow++)
            {
                for (var iCol = 0; iCol < dataPart.GetLength(1); iCol++)
                {
                    // CompareTo is used because Double.CompareTo treats NaN as equal to NaN, while
                    // NaN == NaN is false.
                    if (dataPart[iRow, iCol].CompareTo(Double.NaN) == 0 || Double.IsPositiveInfinity(dataPart[iRow, iCol]) || Double.IsNegativeInfinity(dataPart[iRow, iCol]))
                    {
                        IsDataCellNaNInfinity[iRow, iCol] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Requires DataTotals to be set already; each flag corresponds to the total at the same
        /// index.
        /// </summary>
        protected void GetNaNInfinity_OnDataTotalsPartCells()
        {
            this.CanDataTotalsPartHaveNaNInfinity = true;
            IsDataTotalsCellNaNInfinity = (bool[])Array.CreateInstance(typeof(bool), DataTotals.GetLength(0));

            for (var iRow = 0; iRow < DataTotals.GetLength(0); iRow++)
            {
                if (DataTotals[iRow].CompareTo(Double.NaN) == 0 || Double.IsPositiveInfinity(DataTotals[iRow]) || Double.IsNegativeInfinity(DataTotals[iRow]))
                {
                    IsDataTotalsCellNaNInfinity[iRow] = true;
                }
            }
        }

        /// <summary>
        /// Requires PostData to be set already; the flag grid has the same dimensions as PostData.
        /// </summary>
        protected void GetNaNInfinity_OnPostDataPartCells()
        {
            this.CanPostDataPartHaveNaNInfinity = true;
            IsPostDataCellNaNInfinity = (bool[,])Array.CreateInstance(typeof(bool), PostData.GetLength(0), PostData.GetLength(1));

            for (var iRow = 0; iRow < PostData.GetLength(0); iRow++)
            {
                for (var iCol = 0; iCol < PostData.GetLength(1); iCol++)
                {
                    if (PostData[iRow, iCol].CompareTo(Double.NaN) == 0 || Double.IsPositiveInfinity(PostData[iRow, iCol]) || Double.IsNegativeInfinity(PostData[iRow, iCol]))
                    {
                        IsPostDataCellNaNInfinity[iRow, iCol] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Zero when there is no segment info, so the title moves up to row 1.
        /// </summary>
        internal int SegmentInfoLength
        {
            get
            {
                if (this.SegmentInfo != null)
                {
                    return this.SegmentInfo.GetLength(0);
                }

                return 0;
            }
        }

        /// <summary>
        /// Example with 3 segment lines: segment info at 1, title at 4, top-left and column headers
        /// share row 5, row headers and data start at 6.
        /// </summary>
        protected void SetupRowsOffset()
        {
            SegmentInfoOffset = 1;
            TitleRowOffset = SegmentInfoOffset + SegmentInfoLength;
            TopLeftRowOffset = TitleRowOffset + 1;
            ColumnHeadersRowOffset = TitleRowOffset + 1;
            RowHeadersRowOffset = TopLeftRowOffset + 1;
            DataRowOffset = ColumnHeadersRowOffset + 1;
        }

        protected void SetupRowsOffsetWithPostData()
        {
            SegmentInfoOffset = 1;
            TitleRowOffset = SegmentInfoOffset + SegmentInfoLength;
            TopLeftRowOffset = TitleRowOffset + 1;
            ColumnHeadersRowOffset = TitleRowOffset + 1;
            RowHeadersRowOffset = TopLeftRowOffset + 1;
            DataRowOffset = ColumnHeadersRowOffset + 1;
            // Post-data begins right after the last data row, so Data must be set; with data
            // starting at 6 and 10 rows, post-data starts at 16.
            PostDataRowOffset = DataRowOffset + Data.GetLength(0);
        }

        protected void SetupRowsOffsetWithDataTotals()
        {
            SegmentInfoOffset = 1;
            TitleRowOffset = SegmentInfoOffset + SegmentInfoLength;
            TopLeftRowOffset = TitleRowOffset + 1;
            ColumnHeadersRowOffset = TitleRowOffset + 1;
            RowHeadersRowOffset = TopLeftRowOffset + 1;
            DataRowOffset = ColumnHeadersRowOffset + 1;
            // The totals row follows the data directly; post-data follows the totals row when
            // totals exist, and otherwise takes that same row.
            DataTotalsRowOffset = DataRowOffset + Data.GetLength(0);
            PostDataRowOffset = DataTotalsRowOffset;
            if (DataTotals != null)
                PostDataRowOffset = DataTotalsRowOffset + 1;
        }

        protected static void excelExperimenting(CumPaidLossTriangle tri)
        {
            var data = (object[,])tri.DataPart.Clone();

            var xlApp = new Microsoft.Office.Interop.Excel.Application();
            xlApp.Workbooks.Add(Type.Missing);

            Microsoft.Office.Interop.Excel._Worksheet sheet = (Microsoft.Office.Interop.Excel._Worksheet)xlApp.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[tri.DataPart.GetLength(0), tri.DataPart.GetLength(1)];
            range.Value[Type.Missing] = data;
            object[,] xxx = (object[,])(range.Value[Type.Missing]);
        }
    }
}
