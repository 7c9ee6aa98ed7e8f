/*
 * Lists the four chart sides a legend can occupy.
 */
namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public enum LegendPosition
    {
        Top,
        Left,
        Bottom,
        Right
    }
}
