namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// Engine update codes; values above the cell kinds are used as flags and must match the
    /// engine.
    /// </summary>
    public enum RpUpdateType
    {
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

        /// <summary>
        /// High values keep interpolation updates apart from engine update codes.
        /// </summary>
        InterpolationUpdated = 0xFF01,
        InterpolatedFactorUpdated = 0xFF02
    }
}
