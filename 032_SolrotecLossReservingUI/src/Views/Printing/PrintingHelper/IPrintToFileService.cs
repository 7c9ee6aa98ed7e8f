/*
 * Contract for a print-to-file job: set up from a printing view model, run and processed
 * asynchronously, and cancellable or cleaned up, with the current print options exposed.
 */
using System.Threading.Tasks;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    public interface IPrintToFileService
    {
        void SetupPrintJob(PrintingToFileViewModel viewModel);
        /// <summary>
        /// Both run methods return tasks, so callers can await them.
        /// </summary>
        Task StartPrintJob();
        Task ProcessPrintItems();
        void CancelPrintJob();
        void CleanUpJob();

        /// <summary>
        /// CurrentOptions returns a copy of the PrintOptionsItem data. 
        /// </summary>
        PrintingPrintOptionsItem CurrentOptions { get; }
    }
}
