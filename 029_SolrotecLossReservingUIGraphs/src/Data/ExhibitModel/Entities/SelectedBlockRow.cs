/*
 * Lists selected-block row kinds; Default is first, so it is the zero value.
 */
namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities
{
    public enum SelectedBlockRow
    {
        Default,
        ManualSelected,
        Empty,
        Selected,
        Cumulative,
        RatioToUltimate,
    }
}
