/*
 * Table error severities, ordered from Informational (0) up to Fatal (4).
 */
namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public enum TableErrorSeverity
    {
        Informational = 0,
        Warning = 1,
        BrokenDependency = 2,
        DataLoss = 3,
        Fatal = 4
    }
}
