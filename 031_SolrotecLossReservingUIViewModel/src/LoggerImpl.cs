/*
 * Forwards each ILogger message to ErrorHandler.Log, passing "Log" as the second argument.
 */
using LicenseManager;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class LoggerImpl : ILogger
    {
        public void Log(string msg)
        {
            ErrorHandler.Log(msg, "Log");
        }
    }
}
