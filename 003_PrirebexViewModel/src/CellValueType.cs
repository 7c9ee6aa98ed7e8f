/*
 * Classifies the value a table cell holds; every later name is an alias sharing the number of one
 * of the first five.
 */
namespace Prirebex.ViewModel
{
    public enum CellValueType
    {
        None,
        Numeric,
        String,
        Boolean,
        Date,
        Number = Numeric,
        Double = Numeric,
        CellValueTypeVariant = Numeric,
        Text = String,
        CellValueTypeString = String,
        CellValueTypeDate = Date,
        Empty = None,
    }
}
