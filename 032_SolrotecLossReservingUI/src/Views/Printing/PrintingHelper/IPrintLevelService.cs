using System.Linq;
using System.Threading.Tasks;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// This interface is used to print a level from the Reserving UI into a file format.
    /// </summary>
    public interface IPrintLevelService
    {
        /// <summary>
        /// Takes the view model that configures the level job; StartPrintLevelJob then runs the job
        /// asynchronously.
        /// </summary>
        void SetupPrintLevelJob(PrintingToFileViewModel viewModel);
        Task StartPrintLevelJob();
    }
}
