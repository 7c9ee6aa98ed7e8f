/*
 * Writes an input cell's claims to a CSV file and opens it in Excel, reporting failures through
 * errorMessage.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IInputCellClaimsExporter
    {
        string GetTargetCSVFileName();

        bool ExportInputCellClaimsToFile(string targetFileName, string[] Claims, out string errorMessage);

        bool OpenInputCellClaimsInExcel(string targetFileName, out string errorMessage);
    }
}
