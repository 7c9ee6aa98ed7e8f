/*
 * Supplies the default chart options and whether a deterministic license is held.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface ISystemDefaultSettings
    {
        IChartDefaultOptionsProvider ChartOptions { get; }

        bool HasDeterministicLicense { get; }
    }
}
