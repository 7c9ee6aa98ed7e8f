/*
 * Declares a settable style record with an Id, a name, a chart header, title, axis and legend
 * styles, plus Clone and CopyFrom, whose skipIds flag defaults to false.
 */
using Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Interfaces
{
    public interface IStyleConfigEntry
    {
        int Id { get; set; }
        string Name { get; set; }
        string ChartHeader { get; set; }
        GraphTitleStyle GraphTitle { get; set; }
        YAxisStyle YAxisStyle { get; set; }
        XAxisStyle XAxisStyle { get; set; }
        LegendStyle LegendStyle { get; set; }

        IStyleConfigEntry Clone();
        void CopyFrom(IStyleConfigEntry configEntry, bool skipIds = false);
    }
}
