/*
 * Supplies the chart default options and reports whether the Deterministic license is held.
 */
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    internal class SystemDefaultSettings : ISystemDefaultSettings
    {
        private ILicenseService _licenseService;

        public IChartDefaultOptionsProvider ChartOptions { get; }
        /// <summary>
        /// Asked anew on each read; false when no license service was supplied.
        /// </summary>
        public bool HasDeterministicLicense => _licenseService?.IsLicensed("Deterministic") ?? false;

        public SystemDefaultSettings(IChartDefaultOptionsProvider chartOptions, ILicenseService licenseService)
        {
            ChartOptions = chartOptions;
            _licenseService = licenseService;
        }
    }
}
