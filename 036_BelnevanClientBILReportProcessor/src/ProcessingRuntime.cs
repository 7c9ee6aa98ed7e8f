/*
 * Holds one process-wide ShowObjectLabels flag that any code can read or set.
 */
using Belnevan.Client.BIL.BusinessLogic;
using Belnevan.Client.Common;

namespace Belnevan.Client.BIL.ReportProcessor
{
    public static class ProcessingRuntime
    {
        public static bool ShowObjectLabels { get; set; }
    }
}
