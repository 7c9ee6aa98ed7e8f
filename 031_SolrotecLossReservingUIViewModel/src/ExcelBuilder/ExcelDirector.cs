/*
 * Writes tables from an ExcelPartsBuilder into a live Excel instance through COM interop. Each
 * segment gets its own worksheet, and later tables of the same segment are stacked below the
 * earlier ones. ExportToExcel first makes sure Excel and a workbook exist and switches to the
 * segment's sheet. It then places up to nine parts at offsets from a running start row, names
 * their ranges, fills in values, and applies styles and number formats built from the project
 * display settings. Reset must supply settings before exporting, and parts must be rendered in
 * RenderTable's order because later parts read ranges stored by earlier ones.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

using Prirebex.Model;
using Prirebex.Model.Interface;

using Solrotec.LossReserving.UI.ViewModel.Interfaces;


using Util = Belnevan.Client.Common.Utilities;

using Microsoft.Office.Interop.Excel;

using Application = Microsoft.Office.Interop.Excel.Application;
using Font = Microsoft.Office.Interop.Excel.Font;


namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder
{
    /// <summary>
    /// MEF exports one shared instance, so every importer in the same container shares this Excel
    /// application, the set of used sheet names and the per-sheet layout state between exports.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExcelDirector
    {
        /// <summary>
        /// Defaults to no formatting, so styles and number formats are skipped unless the caller
        /// changes FormattingOption before exporting.
        /// </summary>
        public ExcelDirector()
        {
            this.FormattingOption = Export.ExportToExcelFormattingOption.WithoutFormatting;
        }

        /// <summary>
        /// Creates the Excel application on first read, so any member that touches it starts Excel
        /// if it is not already running.
        /// </summary>
        private Application _excelApp
        {
            get
            {
                if (__excelApp == null)
                    this.__excelApp = new Application();
                return this.__excelApp;
            }

            set => this.__excelApp = value;
        }

        /// <summary>
        /// Renders one table from the builder. The builder is ignored when its object type is
        /// NotApplicable or it is not flagged for rendering, and in that case no sheet is created
        /// and the table count is unchanged.
        /// </summary>
        public void ExportToExcel(ExcelPartsBuilder ep)
        {
            if (ep._objectType == eDataObjectType.NotApplicable)
                return;

            if (!ep.Render)
                return;

            this._excelParts = ep;
            // Must run before the sheet is chosen: if Excel was closed or has no workbook, it
            // rebuilds the application state and zeroes the layout counters.
            this.CheckIfExcelIsAvailable();
            this.ManageNovusSheet();
            // Bounding the table and autofitting both depend on the part ranges that RenderTable
            // has just assigned.
            this.RenderTable();

            // Also advances _initialPartRow past this table, so the next table in the same segment
            // lands below it.
            this.SetBoundingTableRange();
            this._workSheet.Columns.AutoFit();
            this._workSheet.Rows.AutoFit();

           this._tableCount += 1;
           
        }

        public Export.ExportToExcelFormattingOption FormattingOption { get; set; }

        /// <summary>
        /// Write-only switch that ends or resumes a run. Making Excel visible turns alerts back on
        /// and clears the current segment, so the next export starts a new sheet even for the same
        /// segment. The task status text follows the visibility.
        /// </summary>
        public bool ShowExcel
        {
            set
            {
                this._excelApp.Visible = value;
                this._excelApp.DisplayAlerts = this._excelApp.Visible;

                if (this._excelApp.Visible)
                    this._currentSegmentName = string.Empty;

                // The status shown to the user comes from the actual Visible value read back from
                // Excel, not from the value passed in.
                Solrotec.LossReserving.UI.Common.Global.TaskManager.CurrentTask.Status = this._excelApp.Visible ? "Export to Excel has completed!" : "Export to Excel is in progress...";
            }
        }

        /// <summary>
        /// Uses reading the active sheet's name as a probe. Any exception (no workbook, or a
        /// released or closed Excel) is taken to mean the application must be set up again and the
        /// layout restarted from the top.
        /// </summary>
        void CheckIfExcelIsAvailable()
        {
            try
            {
                string excelInstanceName = this._excelApp.ActiveSheet.Name;
            }
            catch(Exception)
            {
                this.SetupExcelApp();
                this.InitializeRenderingControls();
            }
        }

        /// <summary>
        /// Adds a workbook only when none is open, so a workbook that already exists is reused.
        /// </summary>
        void SetupExcelApp()
        {
            if (this._excelApp == null)
                this._excelApp = new Application();

            if (this._excelApp.Workbooks.Count == 0)
                this._excelApp.Workbooks.Add();
        }

        /// <summary>
        /// Resets the base row, the base column and the table count. The next table's part offsets
        /// are then measured from row 0 of the sheet.
        /// </summary>
        void InitializeRenderingControls()
        {
            this._initialPartRow = this._initialPartColumn = this._tableCount = 0;
        }

        /// <summary>
        /// Keeps drawing on the current sheet while consecutive tables share a segment name. A new
        /// segment gets a unique sheet name, any sheet already bearing that name is removed, and a
        /// fresh sheet is created with the layout restarted.
        /// </summary>
        void ManageNovusSheet()
        {
            if (this._currentSegmentName == this._excelParts.SegmentName)
                return;

            this._currentSegmentName = this._excelParts.SegmentName;
            string sheetName = this.GetSheetName(this._currentSegmentName);
            this.DeleteSheet(sheetName);
            this._workSheet = this.CreateNovusSheet(sheetName);
            this.InitializeRenderingControls();
        }

        /// <summary>
        /// Returns a sheet name of at most 31 characters that has not been handed out since the
        /// last Reset, and records it. For example, if "Auto" is already used, the loop tries
        /// "Auto1", then "Auto2", and so on.
        /// </summary>
        private string GetSheetName(string segmentName)
        {
            // Because of short-circuiting, a name longer than 31 characters is never added as-is
            // and always goes through the suffix loop.
            if (segmentName.Length <= 31 && this._sheetNames.Add(segmentName))
                return segmentName;

            int suffix = 1;
            while (true)
            {
                string suffixText = suffix.ToString(CultureInfo.InvariantCulture);

                // Trims the base so that base plus suffix fits in 31 characters. A 40-character
                // name becomes its first 30 characters plus "1", and from suffix 10 onward the
                // base is cut to 29 characters.
                int stopIndex = 31 - suffixText.Length;
                string nameMod = segmentName.Length > stopIndex ? segmentName.Substring(0, stopIndex) : segmentName;
                string alternativeName = nameMod + suffixText;
                if (this._sheetNames.Add(alternativeName))
                    return alternativeName;

                suffix++;
            }
        }

        /// <summary>
        /// Removes a sheet left in the workbook under the chosen name, for example one from before
        /// _sheetNames was cleared by Reset. Failures are swallowed, so export continues and
        /// CreateNovusSheet can then reuse the existing sheet.
        /// </summary>
        void DeleteSheet(string sheetname)
        {
            try
            {
                Worksheet sheet = null;
                if (this.SheetExists(sheetname, out sheet))
                    sheet.Delete();
            }
            catch (Exception e)
            {
                string temp = e.Message;
            }
        }

        /// <summary>
        /// Looks the sheet up by name in the Sheets collection. A missing name makes the indexer
        /// throw, and that exception is turned into a false result with sheet left null.
        /// </summary>
        bool SheetExists(string sheetName, out Worksheet sheet)
        {
            sheet = null;
            bool exists = false;
            try
            {
                sheet = (Worksheet)this._excelApp.Sheets[sheetName];
                exists = true;
            }
            catch (Exception e)
            {
                string temp = e.Message;
            }
            return exists;
        }

        /// <summary>
        /// Reuses the named sheet if it still exists (for example when the delete failed);
        /// otherwise it creates a new one.
        /// </summary>
        Worksheet CreateNovusSheet(string sheetName)
        {
            Worksheet worksheet = null;
            if (!this.SheetExists(sheetName, out worksheet))
                worksheet = this.CreateSheet(sheetName);
            return worksheet;
        }

        Worksheet CreateSheet(string sheetName)
        {
            Worksheet worksheet = null;

            try
            {
                // The new sheet is added after the workbook's last sheet, so segment sheets appear
                // in export order.
                Worksheet lastWorksheet = (Worksheet)this._excelApp.Sheets[this._excelApp.Sheets.Count];
                worksheet = (Worksheet)this._excelApp.Sheets.Add(Type.Missing, lastWorksheet, Type.Missing, Type.Missing);
                worksheet.Name = sheetName;

            }
            catch (Exception) { throw; }

            return worksheet;
        }

        /// <summary>
        /// The order matters. ColumnHeaders reads _rgTopLeft, and the PreData, Data, DataTotals and
        /// PostData parts read _rgRowHeaders to find their start column, so both must be set
        /// earlier in the same pass. The first argument is an index into the workbook's Styles
        /// collection.
        /// </summary>
        private void RenderTable()
        {
            this.RenderTablePart(19, eTablePart.SegmentInfo, ref this._rgSegmentInfo);
            this.RenderTablePart(19, eTablePart.Title, ref this._rgTitle);
            this.RenderTablePart(9, eTablePart.TopLeft, ref this._rgTopLeft);
            this.RenderTablePart(9, eTablePart.ColumnHeaders, ref this._rgColumHeaders);
            this.RenderTablePart(9, eTablePart.RowHeaders, ref this._rgRowHeaders);
            this.RenderTablePart(9, eTablePart.PreData, ref this._rgPreData);
            this.RenderTablePart(3, eTablePart.Data, ref this._rgData);
            this.RenderTablePart(9, eTablePart.DataTotals, ref this._rgDataTotals);
            this.RenderTablePart(3, eTablePart.PostData, ref this._rgPostData);
        }

        /// <summary>
        /// True for the three ReservePro object types. These take their range title from the export
        /// view model and get a type suffix from MapDeterministicTableDataType.
        /// </summary>
        bool IsDeterministic()
        {
            if (this._excelParts._objectType == eDataObjectType.ReservePro_Exhibit
                || this._excelParts._objectType == eDataObjectType.ReservePro_InputVM
                || this._excelParts._objectType == eDataObjectType.ReservePro_Method)
                    return true;

            return false;
        }

        /// <summary>
        /// Method exports use the view model's own ObjectType name when the exported object is an
        /// ExportMethodViewModel; otherwise they fall back to "Method". Types that are not
        /// deterministic get an empty string.
        /// </summary>
        string MapDeterministicTableDataType()
        {
            if (this._excelParts._objectType == eDataObjectType.ReservePro_Exhibit)
                return "Exhibit";

            if (this._excelParts._objectType == eDataObjectType.ReservePro_InputVM)
                return "Data";

            if (this._excelParts._objectType == eDataObjectType.ReservePro_Method)
            {
                Export.ReservePro.ExportMethodViewModel expVm = this._excelParts._novusObject as Export.ReservePro.ExportMethodViewModel;
                if (expVm == null)
                    return "Method";

                return expVm.ObjectType.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the defined name for a data part or for the whole table, in the form
        /// segment_title_type plus a part suffix. For example, an Exhibit's Data part becomes
        /// "&lt;segment&gt;_&lt;title&gt;_Exhibit_Data". Titles that contain "Aggregation" drop the
        /// segment prefix.
        /// </summary>
        string CreateRangeName(eTablePart tblPart)
        {
            string rangeName = string.Empty;

            string title = this._excelParts.Title;
            string tableType = string.Empty;
            if (this.IsDeterministic())
            {
                Export.ExportViewModel expVm = this._excelParts._novusObject as Export.ExportViewModel;
                if (expVm != null)
                    title = expVm.GetRangeExportTitle();
                else
                    title = this._excelParts._tablePath;

                tableType = MapDeterministicTableDataType();
            }
            else
            {
                // Non-deterministic tables are named after their object type enum. Aggregation
                // types also get no "Model" type suffix.
                title = this._excelParts._objectType.ToString();

                if (!title.Contains("Aggregation")) 
                    tableType = "Model";
            }

            if (!title.Contains("Aggregation"))
                rangeName = Util.MakeValidExcelRangeName(this._excelParts.SegmentName) + "_";

            rangeName += Util.MakeValidExcelRangeName(title);

            if (!string.IsNullOrEmpty(tableType))
                rangeName += "_" + tableType;

            // A leading underscore is added when the name would start with a digit, because Excel
            // defined names cannot begin with one.
            if (char.IsNumber(rangeName[0]))
                rangeName = "_" + rangeName;

            // Table and the header parts get no suffix, so the name for eTablePart.Table is the
            // bare segment_title_type form.
            if (tblPart == eTablePart.Data)
                rangeName += "_Data";
            else if (tblPart == eTablePart.DataTotals)
                rangeName += "_DataTotals";
            else if (tblPart == eTablePart.PreData)
                rangeName += "_PreData";
            else if (tblPart == eTablePart.PostData)
                rangeName += "_PostData";
                                    
            return rangeName;
        }

        /// <summary>
        /// Places one part, or sets its range field to null when the part is absent so that ranges
        /// from the previous table cannot leak into layout or bounding calculations. The range is
        /// anchored at the part's start cell and resized to the part's array dimensions.
        /// </summary>
        void RenderTablePart(int styleIndex, eTablePart tblPart, ref Range rg)
        {
            if (!IsPartAvailable(tblPart))
            {
                rg = null;
                return;
            }

            rg = this._workSheet.Cells[SetInitialPartRow(tblPart), SetInitialPartColumn(tblPart)];
            rg = rg.Resize[GetPartTotalRows(tblPart), GetPartTotalCols(tblPart)];

            // The style is applied before values and number formats are written, so the style does
            // not overwrite the formats that GetPartData sets afterwards.
            this.HandleUserInputCellsStyle(styleIndex, tblPart, rg);

            // Header and title parts all take the placeholder name "_", which
            // SetBoundingTableRange later deletes. Only the data-bearing parts keep a lasting
            // defined name.
            if (tblPart == eTablePart.TopLeft
                || tblPart == eTablePart.ColumnHeaders
                || tblPart == eTablePart.RowHeaders
                || tblPart == eTablePart.SegmentInfo
                || tblPart == eTablePart.Title)
                rg.Name = "_";
            else
                rg.Name = CreateRangeName(tblPart);

            this.GetPartData(tblPart, rg);
        }

        /// <summary>
        /// A part is present when its builder array is non-null, except SegmentInfo, which counts
        /// as present only when it has at least one line.
        /// </summary>
        bool IsPartAvailable(eTablePart tblPart)
        {
            switch (tblPart)
            {
                case eTablePart.Title:
                    return this._excelParts.Title != null;
                case eTablePart.SegmentInfo:
                    return this._excelParts.SegmentInfoLength > 0;
                case eTablePart.TopLeft:
                    return this._excelParts.TopLeft != null;
                case eTablePart.ColumnHeaders:
                    return this._excelParts.ColumnHeaders != null;
                case eTablePart.RowHeaders:
                    return this._excelParts.RowHeaders != null;
                case eTablePart.PreData:
                    return this._excelParts.PreData != null;
                case eTablePart.Data:
                    return this._excelParts.Data != null;
                case eTablePart.DataTotals:
                    return this._excelParts.DataTotals != null;
                case eTablePart.PostData:
                    return this._excelParts.PostData != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each part's row is the table's base row plus a builder offset. Because the base is 0 for
        /// a sheet's first table, the offsets must supply the 1-based Excel row for that table.
        /// </summary>
        int SetInitialPartRow(eTablePart tblPart)
        {
            switch (tblPart)
            {
                case eTablePart.Title:
                    return this._initialPartRow + this._excelParts.TitleRowOffset;
                case eTablePart.SegmentInfo:
                    return this._initialPartRow + this._excelParts.SegmentInfoOffset;
                case eTablePart.TopLeft:
                    return this._initialPartRow + this._excelParts.TopLeftRowOffset;
                case eTablePart.ColumnHeaders:
                    return this._initialPartRow + this._excelParts.ColumnHeadersRowOffset;
                case eTablePart.PreData:
                    return this._initialPartRow + this._excelParts.PreDataRowOffset;
                case eTablePart.RowHeaders:
                    return this._initialPartRow + this._excelParts.RowHeadersRowOffset;
                case eTablePart.Data:
                    return this._initialPartRow + this._excelParts.DataRowOffset;
                case eTablePart.DataTotals:
                    return this._initialPartRow + this._excelParts.DataTotalsRowOffset;
                case eTablePart.PostData:
                    return this._initialPartRow + this._excelParts.PostDataRowOffset;
                default:
                    return this._initialPartRow;
            }
        }

        /// <summary>
        /// Also stores the result in _initialPartColumn. Parts not listed here (Table, Underscore)
        /// keep whatever column was last set.
        /// </summary>
        int SetInitialPartColumn(eTablePart tblPart)
        {
            switch (tblPart)
            {
                case eTablePart.Title:
                    this._initialPartColumn = 1;
                    break;
                case eTablePart.SegmentInfo:
                    this._initialPartColumn = 1;
                    break;
                case eTablePart.TopLeft:
                    this._initialPartColumn = 1;
                    break;
                case eTablePart.ColumnHeaders:
                    // Column headers shift one column to the right when a top-left cell occupies
                    // column 1.
                    this._initialPartColumn = this._rgTopLeft == null ? 1 : 2;
                    break;
                case eTablePart.RowHeaders:
                    this._initialPartColumn = 1;
                    break;
                case eTablePart.PreData:
                    // Body parts start right after the row-header columns. For example, 2
                    // row-header columns put the data in column 3, and no row headers put it in
                    // column 1.
                    this._initialPartColumn = (this._rgRowHeaders == null ? 0 : this._rgRowHeaders.Columns.Count) + 1;
                    break;
                case eTablePart.Data:
                    this._initialPartColumn = (this._rgRowHeaders == null ? 0 : this._rgRowHeaders.Columns.Count) + 1;
                    break;
                case eTablePart.DataTotals:
                    this._initialPartColumn = (this._rgRowHeaders == null ? 0 : this._rgRowHeaders.Columns.Count) + 1;
                    break;
                case eTablePart.PostData:
                    this._initialPartColumn = (this._rgRowHeaders == null ? 0 : this._rgRowHeaders.Columns.Count) + 1;
                    break;
            }

            return this._initialPartColumn;
        }

        /// <summary>
        /// For TopLeft, ColumnHeaders and DataTotals the height is the array's Rank, that is its
        /// number of dimensions. A one-dimensional header or totals array therefore fills a single
        /// row.
        /// </summary>
        int GetPartTotalRows(eTablePart tblPart)
        {
            switch (tblPart)
            {
                case eTablePart.Title:
                    return 1;
                case eTablePart.SegmentInfo:
                    return this._excelParts.SegmentInfoLength;
                case eTablePart.TopLeft:
                    return this._excelParts.TopLeft.Rank;
                case eTablePart.ColumnHeaders:
                    return this._excelParts.ColumnHeaders.Rank;
                case eTablePart.RowHeaders:
                    return this._excelParts.RowHeaders.GetLength(0);
                case eTablePart.PreData:
                    return this._excelParts.PreData.GetLength(0);
                case eTablePart.Data:
                    return this._excelParts.Data.GetLength(0);
                case eTablePart.DataTotals:
                    return this._excelParts.DataTotals.Rank;
                case eTablePart.PostData:
                    return this._excelParts.PostData.GetLength(0);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Title and segment info span the table's width. For example, a top-left cell with 10
        /// column headers gives 11 columns. Without column headers the width is the data width,
        /// plus 1 if there is a top-left cell.
        /// </summary>
        int GetPartTotalCols(eTablePart tblPart)
        {
            switch (tblPart)
            {
                case eTablePart.Title:
                case eTablePart.SegmentInfo:
                    if (this._excelParts.ColumnHeaders != null)
                        return (this._excelParts.TopLeft == null ? 0 : 1) + this._excelParts.ColumnHeaders.GetLength(0);
                    if (this._excelParts.RowHeaders != null)
                        return (this._excelParts.TopLeft == null ? 0 : 1) + this._excelParts.Data.GetLength(1);
                    if (this._excelParts.TopLeft != null)
                        return 1;
                    return 0;
                case eTablePart.TopLeft:
                    // TopLeft uses Rank for its width as well, so a one-dimensional array makes a
                    // single cell.
                    return this._excelParts.TopLeft.Rank;
                case eTablePart.ColumnHeaders:
                    return this._excelParts.ColumnHeaders.GetLength(0);
                case eTablePart.RowHeaders:
                    return this._excelParts.RowHeaders.GetLength(1);
                case eTablePart.PreData:
                    return this._excelParts.PreData.GetLength(1);
                case eTablePart.Data:
                    return this._excelParts.Data.GetLength(1);
                case eTablePart.DataTotals:
                    // One-dimensional column headers and totals run across a row, so their length
                    // is the column count.
                    return this._excelParts.DataTotals.GetLength(0);
                case eTablePart.PostData:
                    return this._excelParts.PostData.GetLength(1);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// With formatting on, user-input Data or PostData parts are styled cell by cell so that
        /// input cells keep their own look. Every other part gets the style on the whole range.
        /// </summary>
        void HandleUserInputCellsStyle(int styleIndex, eTablePart tblPart, Range rg)
        {
            if (this.FormattingOption == Export.ExportToExcelFormattingOption.WithoutFormatting)
                return;

            if (tblPart == eTablePart.Data && this._excelParts.IsDataPartForUserInput)
            {
                this.SetupUserInputCellsStyle(styleIndex, rg, this._excelParts.IsDataCellForUserInput);
                return;
            }

            if (tblPart == eTablePart.PostData && this._excelParts.IsPostDataPartForUserInput)
            {
                this.SetupUserInputCellsStyle(styleIndex, rg, this._excelParts.IsPostDataCellForUserInput);
                return;
            }

            rg.Style = this._excelApp.ActiveWorkbook.Styles[styleIndex];
        }
        
        void GetPartData(eTablePart tblPart, Range rg)
        {
            string currencySymbol = this._projectSettings.DisplaySettings.CurrencySymbol;
            string currencySymbolPosition = this._projectSettings.DisplaySettings.CurrencySymbolPosition;
            ProjectDisplayFormatSettings.NegativeNumberPatternColor negativeNumbersFormat = this._projectSettings.DisplaySettings.NegativeNumbersFormat;
            int nrPlaces = this._projectSettings.DisplaySettings.NrOfDecimalPlaces;
            int nrPctPlaces = this._projectSettings.DisplaySettings.NrOfPercentDecimalPlaces;
            bool isRed = this._projectSettings.DisplaySettings.IsRed;
            bool use1000Separator = this._projectSettings.DisplaySettings.Use1000Separator;

            string[,] dataCellFormats = null;
            // Null when the builder's object is not IExportable. In that case the formats come
            // from the builder's own format arrays and the project display settings.
            IExportable exportable = this._excelParts.NovusObject as IExportable;

            switch (tblPart)
            {
                case eTablePart.Title:
                    this.HandleTitleFormatting(rg);
                    break;
                case eTablePart.SegmentInfo:
                    this.HandleSegementInfoFormatting(rg);
                    break;
                case eTablePart.TopLeft:
                    rg.Value = this._excelParts.TopLeft;
                    rg.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    rg.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignBottom;
                    break;
                case eTablePart.ColumnHeaders:
                    rg.Value = this._excelParts.ColumnHeaders;
                    rg.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    rg.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignBottom;
                    break;
                case eTablePart.RowHeaders:
                    rg.Value = this._excelParts.RowHeaders;
                    rg.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    rg.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;
                    break;
                case eTablePart.PreData:
                    rg.Value = this._excelParts.PreData;
                    rg.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;
                    break;
                case eTablePart.Data:
                    rg.Value = this._excelParts.Data;
                    rg.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;

                    // NaN or infinite cells are blanked right after the values are written, so
                    // those cells end up empty.
                    this.SetNaNCells(rg, this._excelParts.CanDataPartHaveNaNInfinity, this._excelParts.IsDataCellNaNInfinity);

                    // In the exportable path the result is never null (an empty 0×0 array at
                    // worst), so the outlier, exclusion and selection marks below still run even
                    // if there are no formats.
                    dataCellFormats = this.GetDataCellFormats(exportable, this._excelParts.Data);
                    if (dataCellFormats != null)
                    {
                        // Parsed as (FormattingOption == WithoutFormatting) == false, so number
                        // formats are applied only when formatting is on. The strikethrough,
                        // border and interpolated-age marks after this block are applied either
                        // way.
                        if (this.FormattingOption == Export.ExportToExcelFormattingOption.WithoutFormatting == false)
                        {
                            for (int i = 0; i < dataCellFormats.GetLength(0); i++)
                            {
                                for (int j = 0; j < dataCellFormats.GetLength(1); j++)
                                {
                                    // The format array is 0-based and the range is 1-based, so
                                    // format [0,0] goes to the range's top-left cell.
                                    rg[i + 1, j + 1].NumberFormat = dataCellFormats[i, j];
                                }
                            }
                        }

                        // to format outliers
                        if (this._excelParts is Solrotec.LossReserving.UI.Common.IOutliersAffectMe)
                        {
                            // An outlier flag of 1 marks a cell that a user removed, and those
                            // cells get strikethrough. The mask is indexed from the range's
                            // top-left cell.
                            var outliers = ((Solrotec.LossReserving.UI.Common.IOutliersAffectMe)this._excelParts).GetOutliers();
                            if (outliers != null)
                            {
                                for (var i = 0; i < outliers.GetLength(0); i++)
                                {
                                    for (var j = 0; j < outliers.GetLength(1); j++)
                                    {
                                        if (outliers[i, j] == 1)
                                        {
                                            // to mark user removed outliers
                                            rg.Rows[i + 1].Columns[j + 1].Font.Strikethrough = true;
                                        }
                                    }
                                }
                            }
                        }
                        
                        if (exportable != null)
                        {
                            // Excluded factors are also shown with strikethrough. The empty check
                            // on the first dimension skips the work when the exportable reports no
                            // exclusions.
                            bool[,] excludedFactors = exportable.GetExcludedFactors();
                            if (excludedFactors.GetLength(0) > 0)
                            {
                                for (int i = 0; i < excludedFactors.GetLength(0); i++)
                                {
                                    for (int j = 0; j < excludedFactors.GetLength(1); j++)
                                    {
                                        if (excludedFactors[i, j])
                                        {
                                            rg.Rows[i + 1].Columns[j + 1].Font.Strikethrough = true;
                                        }
                                    }
                                }
                            }

                            // Selected cells get a medium, continuous green border on every edge
                            // of the cell.
                            bool[,] selectedIndicies = exportable.GetSelected();
                            if (selectedIndicies.GetLength(0) > 0)
                            {
                                for (int i = 0; i < selectedIndicies.GetLength(0); i++)
                                {
                                    for (int j = 0; j < selectedIndicies.GetLength(1); j++)
                                    {
                                        if (selectedIndicies[i, j])
                                        {
                                            Borders borders = rg[i + 1, j + 1].Borders;
                                            borders.Color = ColorTranslator.ToOle(Color.Green);
                                            borders.LineStyle = XlLineStyle.xlContinuous;
                                            borders.Weight = XlBorderWeight.xlMedium;
                                        }
                                    }
                                }
                            }

                            // A value of -1 means no row holds interpolated ages. Otherwise every
                            // cell of that 0-based row is overwritten with text from the ages
                            // array, which must have at least as many entries as the range has
                            // columns.
                            int interpIndex = exportable.GetInterpolatedAgesRowIndex();
                            if (interpIndex > -1)
                            {
                                string[] ages = exportable.GetInterpolatedAges();
                                int index = 0;
                                foreach (Range range in rg.Rows[interpIndex + 1].Columns)
                                {
                                    // The cell is set to text format before the value is written,
                                    // so Excel stores the age string as-is instead of parsing it
                                    // as a number or date.
                                    range.NumberFormat = "@";
                                    range.Value = ages[index++];
                                }
                            }
                        }
                    }

                    break;
                case eTablePart.DataTotals:
                    // The one-dimensional totals array fills the single-row totals range.
                    rg.Value = this._excelParts.DataTotals;
                    rg.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;

                    this.SetNaNCells(rg, this._excelParts.CanDataTotalsPartHaveNaNInfinity, this._excelParts.IsDataTotalsCellNaNInfinity);

                    if (this.FormattingOption == Export.ExportToExcelFormattingOption.WithoutFormatting)
                        break;

                    // Without an exportable, the totals reuse the formats computed for Data. Since
                    // the totals range has one row, only the first data row's formats are applied,
                    // and that row is computed with the currency symbol shown.
                    if (exportable == null)
                    {
                        dataCellFormats = this.GetDataCellFormats(exportable, this._excelParts.Data);
                        if (dataCellFormats != null)
                        {
                            int index = 0;
                            foreach (Range rgRows in rg.Rows)
                            {
                                int sIndex = 0;
                                foreach (Range rgCols in rgRows.Columns)
                                {
                                    rgCols.NumberFormat = dataCellFormats[index, sIndex];
                                    sIndex++;
                                }
                                index++;
                            }
                        }
                    }
                    else
                    {
                        // With an exportable, one format per column comes from the exportable and
                        // is applied across the single totals row.
                        string[] dataTotalCellFormats = this.GetTotalDataCellFormats(exportable, this._excelParts.DataTotals);
                        if (dataTotalCellFormats != null)
                        {
                            int index = 0;
                            foreach (Range rgRows in rg.Rows)
                            {
                                int sIndex = 0;
                                foreach (Range rgCols in rgRows.Columns)
                                {
                                    rgCols.NumberFormat = dataTotalCellFormats[sIndex];
                                    sIndex++;
                                }
                                index++;
                            }
                        }
                    }

                    break;
                case eTablePart.PostData:
                    rg.Value = this._excelParts.PostData;

                    this.SetNaNCells(rg, this._excelParts.CanPostDataPartHaveNaNInfinity, this._excelParts.IsPostDataCellNaNInfinity);
                    if (this.FormattingOption == Export.ExportToExcelFormattingOption.WithoutFormatting)
                        break;

                    if (exportable == null)
                    {
                        // This overload returns null when the builder has no PostData formats, and
                        // in that case the post-data cells keep the range style's format.
                        dataCellFormats = this.GetPostDataCellFormats(this._excelParts.PostData);
                        if (dataCellFormats != null)
                        {
                            int index = 0;
                            foreach (Range rgRows in rg.Rows)
                            {
                                int sIndex = 0;
                                foreach (Range rgCols in rgRows.Columns)
                                {
                                    rgCols.NumberFormat = dataCellFormats[index, sIndex];
                                    sIndex++;
                                }
                                index++;
                            }
                        }
                    }
                    else
                    {
                        dataCellFormats = this.GetPostDataCellFormats(exportable, this._excelParts.PostData);
                        if (dataCellFormats != null)
                        {
                            int index = 0;
                            foreach (Range rgRows in rg.Rows)
                            {
                                int sIndex = 0;
                                foreach (Range rgCols in rgRows.Columns)
                                {
                                    rgCols.NumberFormat = dataCellFormats[index, sIndex];
                                    sIndex++;
                                }
                                index++;
                            }
                        }
                    }
               
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the title into the first cell only, makes the font one point larger and bold, and
        /// merges the range across its columns so the title is centred over the table width.
        /// </summary>
        void HandleTitleFormatting(Range rg)
        {
            rg.Cells[1, 1] = this._excelParts.Title;
            Font f = rg.Font;
            f.Size += 1;
            rg.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            rg.Font.Bold = true;
            rg.Columns.Merge();
        }

        void HandleSegementInfoFormatting(Range rg)
        {
            // Merging with Across set to true merges each row on its own, so a multi-line segment
            // info keeps one merged band per line.
            rg.Merge(true);
            rg.Value = this._excelParts.SegmentInfo;
            rg.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
            rg.Font.Bold = true;
            Font f = rg.Font;
            f.Size += 1;
        }

        /// <summary>
        /// Blanks every cell whose flag is set, mapping flag [i,j] to range cell [i+1,j+1]. Nothing
        /// changes when the part is declared unable to hold NaN or infinity.
        /// </summary>
        void SetNaNCells(Range rg, bool canPartHaveNaN, bool[,] isPartCellNaN)
        {
            if (canPartHaveNaN == false)
                return;

            for (int i = 0; i < isPartCellNaN.GetLength(0); i++)
            {
                for (int j = 0; j < isPartCellNaN.GetLength(1); j++)
                {
                    if (isPartCellNaN[i, j])
                        rg[i + 1, j + 1] = string.Empty;
                }
            }
        }

        /// <summary>
        /// Walks the range cells in enumeration order and pairs each one with the next flag. It
        /// stops when the flags run out, so cells past the flag array's length are left as they
        /// are.
        /// </summary>
        void SetNaNCells(Range rg, bool canPartHaveNaN, bool[] isPartCellNaN)
        {
            if (canPartHaveNaN == false)
                return;

            int index = 0;
            foreach (Range range in rg.Cells)
            {
                if (index == isPartCellNaN.GetLength(0))
                    break;

                if (isPartCellNaN[index])
                    range.Value = string.Empty;

                index++;
            }
        }

        /// <summary>
        /// Applies the style only to cells not flagged for user input. Rows or columns beyond the
        /// flag array's bounds are skipped and stay unstyled.
        /// </summary>
        void SetupUserInputCellsStyle(int styleIndex, Range rg, bool[,] isPartCellForUserInput)
        {
            int rowIndex = 0;
            foreach (Range rgRows in rg.Rows)
            {
                if (rowIndex == isPartCellForUserInput.GetLength(0))
                    break;

                int colIndex = 0;
                foreach (Range rgCols in rgRows.Cells)
                {
                    if (colIndex == isPartCellForUserInput.GetLength(1))
                        break;

                    if (isPartCellForUserInput[rowIndex, colIndex] == false)
                        rgCols.Style = this._excelApp.ActiveWorkbook.Styles[styleIndex];

                    colIndex++;
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Formats supplied by the exportable take precedence. Otherwise they are built from the
        /// builder's Data formats and the display settings. With neither an exportable nor data,
        /// the result is an empty 0×0 array rather than null.
        /// </summary>
        string[,] GetDataCellFormats(IExportable exportable, double[,] data)
        {
            string[,] dataCellFormats = new string[0, 0];
            if (exportable != null)
            {
                dataCellFormats = exportable.GetCellFormatForExcel();
            }
            else if (data != null)
            {
                dataCellFormats = this.GetDataCellFormatForExcel();
            }

            return dataCellFormats;
        }

        /// <summary>
        /// Only the exportable supplies total formats here; the data argument is not read. Without
        /// an exportable the result is an empty array.
        /// </summary>
        string[] GetTotalDataCellFormats(IExportable exportable, double[] data)
        {
            string[] dataCellFormats = new string[0];
            if (exportable != null)
            {
                dataCellFormats = exportable.GetTotalCellFormatForExcel();
            }
            return dataCellFormats;
        }

        string[,] GetPostDataCellFormats(double[,] data)
        {
            string[,] dataCellFormats = null;
            if (data != null)
            {
                dataCellFormats = this.GetPostDataCellFormatForExcel();
            }
            return dataCellFormats;
        }

        string[,] GetPostDataCellFormats(IExportable exportable, double[,] data)
        {
            string[,] dataCellFormats = new string[0, 0];
            if (exportable != null)
            {
                dataCellFormats = exportable.GetPostDataCellFormatForExcel();
            }
            return dataCellFormats;
        }

        /// <summary>
        /// Maps a .NET-style format code to a display type by the letter it contains, checking N
        /// before P and C. For example, "P2" gives Percent and "C0" gives Currency, while empty or
        /// unrecognised codes count as Number.
        /// </summary>
        DisplayType GetDisplayType(string format)
        {
            if (string.IsNullOrWhiteSpace(format))
                return DisplayType.Number;

            if (format.Contains("N"))
                return DisplayType.Number;

            if (format.Contains("P"))
                return DisplayType.Percent;

            if (format.Contains("C"))
                return DisplayType.Currency;

            return DisplayType.Number;
        }

        /// <summary>
        /// Treats a code with zero decimals ("N0", "P0", "C0") as having no decimals. "N2", or a
        /// bare "N", shows decimals, and an empty code shows none.
        /// </summary>
        bool ShowDecimals(string format)
        {
            if (string.IsNullOrWhiteSpace(format))
                return false;

            if (format.Contains("N0"))
                return false;

            if (format.Contains("P0"))
                return false;

            if (format.Contains("C0"))
                return false;

            return true;
        }

        /// <summary>
        /// Builds one Excel format per data cell. The currency symbol is shown only on the first
        /// and last rows. The format array must have at least as many rows as data has rows,
        /// because only its column count is checked.
        /// </summary>
        string[,] GetFormats(double[,] data, string[,] cellFormats)
        {
            bool showCurrencySymbol = false;
            string[,] ret = new string[data.GetLength(0), data.GetLength(1)];

            for (int i = 0; i < data.GetLength(0); i++)
            {
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    showCurrencySymbol = i == 0 || i == data.GetLength(0) - 1 ? true : false;

                    // Columns past the stored formats fall back to plain Number with no decimals,
                    // so they render as integers.
                    bool hasStored = cellFormats.GetLength(1) > j;
                    DisplayType dp = hasStored ? this.GetDisplayType(cellFormats[i, j]) : DisplayType.Number;
                    string colFormat = hasStored ? cellFormats[i, j] : "N";
                    bool hasDecimals = hasStored ? this.ShowDecimals(cellFormats[i, j]) : false;
                    double? dvalue = data[i, j];
                    ret[i, j] = this.MakeFormatForExportToExcel(dp, colFormat, hasDecimals, dvalue, showCurrencySymbol);
                }
            }
            return ret;
        }

        string[,] GetDataCellFormatForExcel()
        {
            double[,] data = this._excelParts.Data;
            string[,] dataCellFormats = this._excelParts.DataCellFormats;
            if (dataCellFormats == null)
                return null;

            return this.GetFormats(data, dataCellFormats);
        }

        /// <summary>
        /// Wraps the one-dimensional totals in a 1×n array so they can go through GetFormats. With
        /// a single row, row 0 is also the last row, so the currency symbol is shown.
        /// </summary>
        string[,] GetTotalDataCellFormatForExcel()
        {
            double[,] data = new double[1, this._excelParts.DataTotals.GetLength(0)];
            for (int i = 0; i < this._excelParts.DataTotals.GetLength(0); i++)
                data[0, i] = this._excelParts.DataTotals[i];

            string[,] dataCellFormats = this._excelParts.TotalDataCellFormats;
            if (dataCellFormats == null)
                return null;

            return this.GetFormats(data, dataCellFormats);
        }

        string[,] GetPostDataCellFormatForExcel()
        {
            double[,] data = this._excelParts.PostData;
            string[,] dataCellFormats = this._excelParts.PostDataCellFormats;
            if (dataCellFormats == null)
                return null;

            return this.GetFormats(data, dataCellFormats);
        }

        /// <summary>
        /// Builds the Excel number format of a cell for a number, percent or currency display type,
        /// using the project's display settings for separators, decimals, negative numbers and currency symbol.
        /// </summary>
        public string MakeFormatForExportToExcel(DisplayType displayType, string colFormat, bool showDecimals, double? value, bool showCurrencySymbol = false)
        {
            // All Settings
            bool use1000Separator = this._projectSettings.DisplaySettings.Use1000Separator;
            // Decimal places come from the project settings, not from the digit in the format
            // code. The code only decides whether decimals appear at all.
            int nrPlaces = this._projectSettings.DisplaySettings.NrOfDecimalPlaces;
            int nrPctPlaces = this._projectSettings.DisplaySettings.NrOfPercentDecimalPlaces;
            string currencySymbol = this._projectSettings.DisplaySettings.CurrencySymbol;
            string currencyFormat = this._projectSettings.DisplaySettings.CurrencySymbolPosition;
            bool isRed = this._projectSettings.DisplaySettings.IsRed;
            ProjectDisplayFormatSettings.NegativeNumberPatternColor negativeNumbersFormat = this._projectSettings.DisplaySettings.NegativeNumbersFormat;

            if (displayType == DisplayType.Percent)
            {
                nrPlaces = nrPctPlaces;
            }

            StringBuilder sb = new StringBuilder();

            // The base section: "#,##0" or "0", plus "." and nrPlaces zeros when decimals are
            // shown. For example, a separator and 2 places give "#,##0.00".
            if (use1000Separator == true)
                sb.Append("#,##0");
            else
                sb.Append("0");

            if (showDecimals)
            {
                sb.Append(".");
                sb.Append(new string('0', nrPlaces));
            }

            // The base is saved before any extra sections are appended, so each negative section
            // repeats the same digit pattern.
            string numberFormatOneDecimal = sb.ToString();

            if (displayType == DisplayType.Number)
            {
                // A negative section is added only when this cell's value is negative. The format
                // therefore depends on the value, and positive or NaN cells get a single-section
                // format.
                if ((value != null && value != null && !(double.IsNaN((double)value)) && value < 0))
                {
                    if (negativeNumbersFormat.Label == "(1.1)")
                    {
                        // With the parentheses label, "#,##0.00" becomes "#,##0.00;(#,##0.00)".
                        // The minus labels put "-" before or after the digits in the second
                        // section.
                        sb.Append(";(");
                        sb.Append(numberFormatOneDecimal);
                        sb.Append(")");
                    }
                    else if (negativeNumbersFormat.Label == "-1.1")
                    {
                        sb.Append(";");
                        sb.Append("-");
                        sb.Append(numberFormatOneDecimal);
                    }
                    else if (negativeNumbersFormat.Label == "1.1-")
                    {
                        sb.Append(";");
                        sb.Append(numberFormatOneDecimal);
                        sb.Append("-");
                    }

                    if (isRed)
                        sb.Append("[Red][<0]");
                }
            }
            else if (displayType == DisplayType.Percent)
            {
                // The percent sign is preceded by a space. For example, 1 place gives "0.0 %", and
                // a negative value adds the section ";-0.0 %".
                sb.Append(" %");
                if ((value != null && value != null && !(double.IsNaN((double)value)) && value < 0))
                {
                    sb.Append(";");
                    sb.Append("-");
                    sb.Append(numberFormatOneDecimal);
                    sb.Append(" %");
                }
            }
            else if (displayType == DisplayType.Currency)
            {
                if (showCurrencySymbol == true)
                {
                    // This branch puts the symbol before the number. With symbol "$", a positive
                    // or NaN value gives "$ #,##0.00".
                    if (currencyFormat == "¤1.1")
                    {
                        if (value >= 0 || double.IsNaN((double)value))
                        {
                            string currency = currencySymbol + " ";
                            sb.Insert(0, currency);
                        }
                        else if (value <= -1 | showDecimals)
                        {
                            string currency = currencySymbol + " ";
                            if (negativeNumbersFormat.Label == "(1.1)")
                            {
                                // For the parentheses label, the single section becomes "($
                                // #,##0.00)" with no semicolon, so the parentheses apply to all
                                // values.
                                sb.Insert(0, currency);
                                sb.Insert(0, "(");
                                sb.Append(")");
                            }
                            else if (negativeNumbersFormat.Label == "-1.1")
                            {
                                sb.Insert(0, currency);
                                sb.Append(";");
                                sb.Append(currency);
                                sb.Append("-");
                                sb.Append(numberFormatOneDecimal);
                            }
                            else if (negativeNumbersFormat.Label == "1.1-")
                            {
                                sb.Insert(0, currency);
                                sb.Append(";");
                                sb.Append(currency);
                                sb.Append(numberFormatOneDecimal);
                                sb.Append("-");
                            }

                            if (isRed)
                                sb.Append("[Red][<0]");
                        }
                    }
                    else if (value >= 0 || double.IsNaN((double)value))
                    {
                        string currency = " " + currencySymbol;
                        sb.Append(currency);
                    }
                    else if (value <= -1 | showDecimals)
                    {
                        string currency = " " + currencySymbol;
                        // For the parentheses label, a negative value gives "#,##0.00 $;(#,##0.00
                        // $)".
                        if (negativeNumbersFormat.Label == "(1.1)")
                        {
                            sb.Append(currency);
                            sb.Append(";");
                            sb.Append("(");
                            sb.Append(numberFormatOneDecimal);
                            sb.Append(currency);
                            sb.Append(")");
                        }
                        else if (negativeNumbersFormat.Label == "-1.1")
                        {
                            sb.Append(currency);
                            sb.Append(";");
                            sb.Append("-");
                            sb.Append(numberFormatOneDecimal);
                            sb.Append(currency);
                        }
                        else if (negativeNumbersFormat.Label == "1.1-")
                        {
                            sb.Append("-");
                            sb.Append(currency);
                            sb.Append(";");
                            sb.Append(numberFormatOneDecimal);
                            sb.Append("-");
                            sb.Append(currency);
                        }

                        if (isRed)
                            sb.Append("[Red][<0]");
                    }
                }
                else if (value <= -1 | showDecimals)
                {
                    if (negativeNumbersFormat.Label == "(1.1)")
                    {
                        sb.Append(";(");
                        sb.Append(numberFormatOneDecimal);
                        sb.Append(")");
                    }
                    else if (negativeNumbersFormat.Label == "-1.1")
                    {
                        sb.Append(";");
                        sb.Append("-");
                        sb.Append(numberFormatOneDecimal);
                    }
                    else if (negativeNumbersFormat.Label == "1.1-")
                    {
                        sb.Append(";");
                        sb.Append(numberFormatOneDecimal);
                        sb.Append("-");
                    }

                    // The red marker is appended after all sections when the project setting asks
                    // for red negatives.
                    if (isRed)
                        sb.Append("[Red][<0]");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Finds the table's top-left cell, which is the segment info when present and the title
        /// otherwise. It sizes a bounding range to the summed part heights and the title's width,
        /// then names and borders that range. It also moves the base row below the table and
        /// removes the "_" placeholder name.
        /// </summary>
        void SetBoundingTableRange()
        {
            int index = 0;
            if (this._excelParts.SegmentInfoLength == 0)
                this._rgTable = this._workSheet.Cells[index = this._rgTitle.Row, this._rgTitle.Column];
            else
                this._rgTable = this._workSheet.Cells[index = this._rgSegmentInfo.Row, this._rgSegmentInfo.Column];

            // A top-left cell without column headers still takes one row of height, so it is
            // counted separately.
            int rows = (this._rgTitle == null ? 0 : this._rgTitle.Rows.Count)
                + (this._rgSegmentInfo == null ? 0 : this._rgSegmentInfo.Rows.Count)
                + (this._rgColumHeaders == null ? 0 : this._rgColumHeaders.Rows.Count)
                + (this._rgColumHeaders == null && this._rgTopLeft != null ? 1 : 0)
                + (this._rgPreData == null ? 0 : this._rgPreData.Rows.Count)
                + (this._rgData == null ? 0 : this._rgData.Rows.Count)
                + (this._rgDataTotals == null ? 0 : this._rgDataTotals.Rows.Count)
                + (this._rgPostData == null ? 0 : this._rgPostData.Rows.Count);
            // The width is the title's width. Title and segment info are sized to the full table
            // width in GetPartTotalCols.
            int cols = this._rgTitle == null ? 0 : this._rgTitle.Columns.Count;

            this._rgTable = this._rgTable.Resize[rows, cols];
            this._rgTable.Name = this.CreateRangeName(eTablePart.Table);
            this._rgTable.BorderAround(Weight: Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin, ColorIndex: Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexNone);

            // Splitting the address on '$' and parsing the last piece gives the bottom row. For
            // example, "$A$3:$L$20" gives 20, so the next table's offsets are measured from base
            // row 22.
            string[] textSplit = this._rgTable.Address[XlReferenceStyle.xlR1C1].Split(new char[] { '$' });
            this._initialPartRow = 2 + Convert.ToInt16(textSplit[textSplit.GetLength(0) - 1]);

            // Points the placeholder name at the cell just below the table. The loop then deletes
            // the first workbook name called "_", so the placeholder does not remain in the name
            // list.
            this._rgUnderscore = this._workSheet.Cells[index + rows + 1, 1];
            this._rgUnderscore.Name = "_";

            // delete underscore name
            Name name = null;
            foreach (Name nm in this._excelApp.ActiveWorkbook.Names)
            {
                if (nm.Name == "_")
                {
                    name = nm;
                    break;
                }
            }
            if (name != null)
                name.Delete();
        }

        /// <summary>
        /// Must be called with settings before exporting, because GetPartData and
        /// MakeFormatForExportToExcel read _projectSettings for every part. Clearing the used names
        /// lets a new run reuse sheet names; sheets still present under those names are deleted
        /// when their segment is next exported.
        /// </summary>
        public void Reset(ProjectSettings settings)
        {
            this._sheetNames.Clear();
            this._projectSettings = settings;
        }

        private Application __excelApp;
        /// <summary>
        /// The sheet currently receiving tables. It is replaced only when the segment name changes.
        /// </summary>
        private Microsoft.Office.Interop.Excel._Worksheet _workSheet = null;

        #region Table Parts

        /// <summary>
        /// Ranges of the table being rendered. Each one is reassigned or set to null on every
        /// RenderTable pass, and later parts and SetBoundingTableRange read them.
        /// </summary>
        Range _rgTitle;
        Range _rgSegmentInfo;
        Range _rgTopLeft;
        Range _rgColumHeaders;
        Range _rgRowHeaders;
        Range _rgPreData;
        Range _rgData;
        Range _rgDataTotals;
        Range _rgPostData;
        Range _rgTable;
        Range _rgUnderscore;

        /// <summary>
        /// The builder of the table currently being exported, stored by ExportToExcel for the
        /// helper methods to read.
        /// </summary>
        ExcelPartsBuilder _excelParts;
        /// <summary>
        /// Base row of the next table on the current sheet. It is 0 after a layout reset and two
        /// rows past the previous table's bottom afterwards.
        /// </summary>
        int _initialPartRow;
        int _initialPartColumn;
        /// <summary>
        /// Number of tables written since the last layout reset.
        /// </summary>
        int _tableCount;
        /// <summary>
        /// Segment whose sheet is currently in use. It is empty at start and after Excel is made
        /// visible, which forces the next export onto a new sheet.
        /// </summary>
        string _currentSegmentName = string.Empty;
        /// <summary>
        /// Sheet names handed out since the last Reset, used by GetSheetName to keep names unique.
        /// </summary>
        HashSet<string> _sheetNames = new HashSet<string>();

        string cNovusDatasheetNamePrefix = Util.ApplicationName + " - ";
        #endregion

        #region Styles

        const int cTitleStyle = 19;
        const int cSegmentInfoStyle = 19;
        const int cNonDataStyle = 9;
        const int cDataStyle = 3;
        const int cNoStyle = 0;
        #endregion
        #region ProjectSettings

        ProjectSettings _projectSettings;
        #endregion
        #region Enumerations

        /// <summary>
        /// Table is not rendered as a part. It selects the unsuffixed name for the bounding range
        /// in CreateRangeName.
        /// </summary>
        enum eTablePart
        {
            Title, SegmentInfo, TopLeft, ColumnHeaders, RowHeaders, PreData, Data, DataTotals, PostData, Table, Underscore
        }
        #endregion
    }
}
