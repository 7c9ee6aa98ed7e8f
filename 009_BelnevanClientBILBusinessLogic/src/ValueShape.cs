namespace Belnevan.Client.BIL.BusinessLogic
{
    /// <summary>
    /// The shapes a symbol's value takes between the MATLAB text form and the screen (DataMap,
    /// ShapeConverter, ValueInfo). Not the engine's Prirebex.Model.Interface.ValueShape.
    /// </summary>
    public enum ValueShape
    {
        SCALAR,
        STRING,
        ROW_ARRAY,
        COL_ARRAY,
        MATRIX,
        XCELL_NDIM,
        MULTIDIMENSIONAL,
        ENTIRE_ARRAY,
        ENTIRE_VECTOR,
        MATRIX_ROW_MATHEMATICA_SIZE,
        ScalarObject
    }
}
