/*
 * Declares a license certificate's contract: holder email, expiration, grace period, validity and
 * expiry checks, and per-context license lookups.
 */
using System;

namespace LicenseManager
{
  public interface IAriusCertificate
  {
    string Email { get; }
    DateTime Expiration { get; }
    int GracePeriod { get; }
    bool IsValid();
    void Validate();
    bool IsLicensed(string context);
    string GetValue(string context);
    bool IsExpired();
    int GraceLeft();
  }
}
