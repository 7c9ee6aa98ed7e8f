using System.Diagnostics;
using System.Globalization;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Times a named operation from its creation; each event is written to the optional log
    /// (on when LogFile.txt stands beside the assembly) with the milliseconds elapsed so far.
    /// </summary>
    public class PerformanceDiagnostics
    {
        private readonly string _name;
        private readonly Stopwatch _stopwatch;

        public PerformanceDiagnostics(string name)
        {
            _name = name;
            _stopwatch = Stopwatch.StartNew();
        }

        public void LogEvent(string message)
        {
            ErrorHandler.OptionalLogger(string.Format(CultureInfo.InvariantCulture, "{0}: {1} ({2} ms)", _name, message, _stopwatch.ElapsedMilliseconds));
        }
    }
}
