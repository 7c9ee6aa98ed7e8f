/*
 * Answers licensing questions per license context and for specific features, accepts a new
 * certificate, refreshes, and reports property changes.
 */
using System.ComponentModel;
using LicenseManager;

namespace Belnevan.Client.Common.Interfaces
{
    public interface ILicenseService : INotifyPropertyChanged
    {
        bool IsDeterministicEnabled { get; }
        bool IsStochasticEnabled { get; }
        bool IsLicensed(string licenseContext);
        string GetValue(string licenseContext);
        bool HasAnalysisServiceLicense();
        bool HasTodLicense();
        void UpdateCertificate(IAriusCertificate certificate);
        void Refresh();
    }
}
