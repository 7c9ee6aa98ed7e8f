using System.Linq;
using System.Xml.Linq;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Data which exhibits require from reservePro to produce a report (excel or otherwise).
    /// </summary>
    public class ExhibitData : IExhibitData
    {
        /// <summary>
        /// No range is checked here.
        /// </summary>
        public int Rpid { get; set; }

        /// <summary>
        /// Holds the historical factors as raw XML; may be null.
        /// </summary>
        public XElement HistoricalFactors { get; set; }
    }
}
