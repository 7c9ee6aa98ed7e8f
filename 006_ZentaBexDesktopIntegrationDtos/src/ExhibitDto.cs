/*
 * Holds the selections and inputs of an exhibit: excluded factor cells, manual override and
 * green-box selections with their interpolated counterparts, curve data, cell notes, historical
 * factors, a tail-analysis source, smoothing ranges, bounds and SDF values. Cell positions are row
 * and column indexes, and green boxes also carry a block type string.
 */
using System.ComponentModel;
using Newtonsoft.Json.Linq;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ExhibitDto
    {
        /// <summary>
        /// Each excluded factor is a single cell given by row and column index.
        /// </summary>
        public CellPositionDto[] ExcludedFactors { get; set; }

        public double[] SelectedManualOverride { get; set; }

        public ExhibitGreenBoxDto[] SelectedGreenBoxes { get; set; }
        public double[] InterpolatedSelectedManualOverride { get; set; }

        public ExhibitGreenBoxDto[] InterpolatedSelectedGreenBoxes { get; set; }

        public TfaCurveDataDto[] TfaAnalysis { get; set; }

        public CellNoteDto[] FactorsCellNotes { get; set; }

        public CellNoteDto[] SelectedManualOverrideCellNotes { get; set; }

        public CellNoteDto[] InterpolatedSelectedManualOverrideCellNotes { get; set; }

        public HistoricalFactorsDto[] HistoricalFactors { get; set; }

        public ExhibitReferenceDto TailAnalysisSource { get; set; }

        public ExhibitSmoothingRangeDto[] SmoothingRanges { get; set; }

        /// <summary>
        /// DefaultValue(NaN) only informs serializers and tools that read the attribute; it does
        /// not initialize the property, so a new instance still holds 0. The same holds for Ceiling
        /// and Floor below.
        /// </summary>
        [DefaultValue(double.NaN)]
        public double DefaultFactor { get; set; }

        [DefaultValue(double.NaN)]
        public double Ceiling { get; set; }

        [DefaultValue(double.NaN)]
        public double Floor { get; set; }

        public double[] SelectedSdfs { get; set; }
    }

    public class ExhibitReferenceDto
    {
        /// <summary>
        /// Points to a row inside a block named by a string, with an Auto flag carried alongside.
        /// </summary>
        public string Block { get; set; }
        public int Row { get; set; }
        public bool Auto { get; set; }
    }

    public class CellPositionDto
    {
        /// <summary>
        /// With no parameterless constructor, callers must supply both indexes.
        /// </summary>
        public CellPositionDto(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }

    public class ExhibitGreenBoxDto
    {
        /// <summary>
        /// Like CellPositionDto, but also records the block type string of the cell.
        /// </summary>
        public ExhibitGreenBoxDto(string blockType, int rowIndex, int columnIndex)
        {
            BlockType = blockType;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public string BlockType { get; set; }
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }
}
