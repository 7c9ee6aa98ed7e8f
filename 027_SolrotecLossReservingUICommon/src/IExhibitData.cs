/*
 * Pairs an integer Rpid with historical factors stored as an XML element.
 */
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.Common
{
    public interface IExhibitData
    {
        int Rpid { get; set; }
        XElement HistoricalFactors { get; set; }
    }
}
