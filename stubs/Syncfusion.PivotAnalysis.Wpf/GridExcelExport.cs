// Stand-in for Syncfusion's pivot grid Excel export (Syncfusion.Windows.Controls.PivotGrid.Converter
// with Syncfusion.XlsIO's ExcelVersion, not served). Writing an Excel workbook needs XlsIO, which
// is not available: Export fails with a clear error.
using System;
using Syncfusion.Windows.Controls.PivotGrid;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Excel97to2003,
        Excel2007,
        Excel2010,
        Excel2013
    }
}

namespace Syncfusion.Windows.Controls.PivotGrid.Converter
{
    public enum ExportModes
    {
        Cell,
        Value
    }

    public class GridExcelExport
    {
        private readonly PivotGridControl _grid;
        private readonly Syncfusion.XlsIO.ExcelVersion _version;

        public GridExcelExport(PivotGridControl grid, Syncfusion.XlsIO.ExcelVersion version)
        {
            _grid = grid;
            _version = version;
        }

        public ExportModes ExportMode { get; set; }

        public void Export(string fileName)
        {
            throw new NotSupportedException("Exporting the pivot grid to Excel needs Syncfusion XlsIO, which is not available in this build.");
        }
    }
}
