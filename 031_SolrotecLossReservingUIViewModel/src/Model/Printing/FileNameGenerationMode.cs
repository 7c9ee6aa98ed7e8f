/*
 * Picks between automatic and custom file naming for printing output.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum FileNameGenerationMode
    {
        Auto,
        Custom
    }
}
