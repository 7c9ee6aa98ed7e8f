/*
 * Update kinds in blocks: a low block for whole tables, rows, columns and cells, definition codes
 * from 0x1000, a note code, interpolation codes from 0xFF01, and a model block from 0x100. Many
 * names alias another value, so comparisons and switches see values, not names.
 */
namespace Prirebex.Model.ReservePro
{
    public enum RpUpdateType
    {
        /// <summary>
        /// default(RpUpdateType) is All (0), not None, which is 0x100.
        /// </summary>
        All = 0,
        AllData = 1,
        Row = 2,
        Column = 3,
        Cell = 4,
        DefinitionUpdated = 0x1000,
        DefinitionDeleted = 0x1001,
        OptionsChanged = 0x1002,
        Selections = 0x1003,
        CellNote = 0x2001,

        InterpolationUpdated = 0xFF01,
        InterpolatedFactorUpdated = 0xFF02,

        // Update kinds the model and the views raise themselves, kept apart from the engine codes.
        // The names the views and the model test for a deleted table and a changed definition
        // are the engine's DefinitionDeleted and DefinitionUpdated, which the adapters raise.
        None = 0x100,
        /// <summary>
        /// Deleted, Delete, TableClosed, InvalidateTable, SourceIsDead and TableDeleted all equal
        /// DefinitionDeleted (0x1001), so a test for any one of them matches all.
        /// </summary>
        Value = 0x101,
        Reset = 0x102,
        Deleted = DefinitionDeleted,
        Delete = DefinitionDeleted,
        COUNT = 0x105,
        Revision = 0x106,
        Resize = 0x107,
        SeriesValueUpdate = 0x108,
        SegmentModel = 0x109,
        RpAnyChanged = 0x10A,
        RpTableChanged = 0x10B,
        RpSelectedFactorChanged = 0x10C,
        RebuildColumnCollection = 0x10D,
        Indexes = 0x10E,
        /// <summary>
        /// DimensionOrLength, HeaderChanged, Unknown, Rename and RenameTable all equal
        /// DefinitionUpdated (0x1000), so a switch can use only one of these names as a case label.
        /// </summary>
        DimensionOrLength = DefinitionUpdated,
        Definition = 0x110,
        Compression = 0x111,
        ColumnValuesChanged = 0x112,
        HeaderChanged = DefinitionUpdated,
        DataChanged = 0x114,
        TableClosed = DefinitionDeleted,
        Unknown = DefinitionUpdated,
        Rename = DefinitionUpdated,
        AddColumn = 0x118,
        AddIteration = 0x119,
        AddRow = 0x11A,
        AddSelectedColumn = 0x11B,
        AllSelections = 0x11C,
        AllSelectionsByCol = 0x11D,
        AutoFitOperation = 0x11E,
        BestFitMethodChanged = 0x11F,
        ChangeCellState = 0x120,
        ChangeSelections = 0x121,
        ChangeValue = 0x122,
        ChartSettingsChanged = 0x123,
        Data = 0x124,
        FsResort = 0x125,
        Init = 0x126,
        RebuildTable = 0x127,
        Reinit = 0x128,
        Remove = 0x129,
        RemoveSelectedColumn = 0x12A,
        Set = 0x12B,
        RUT_SDF = 0x12C,
        ReloadRequested = 0x12D,
        InvalidateTable = DefinitionDeleted,
        SourceIsDead = DefinitionDeleted,
        TableDeleted = Deleted,
        RenameTable = Rename
    }
}
