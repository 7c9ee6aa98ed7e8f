/*
 * Declares the license workflow: obtain a certificate through a caller-supplied interaction
 * callback, install one from evidence and a stream, load a file, fetch from a server, save a
 * request, or clear storage.
 */
using System;
using System.IO;

namespace LicenseManager
{
  public interface ILicenseManager
  {
    IAriusCertificate GetCertificate( Func<ILicenseManager,IAriusCertificate,IAriusCertificate> interaction, bool force );
    IAriusCertificate InstallCertificate( LicenseEvidence evidence, Stream fs ); 
    void ClearStoredCertificate();
    IAriusCertificate LoadFile( string fileName );
    IAriusCertificate FetchFromServer( LicenseEvidence evidence );
    void SaveRequest( LicenseEvidence evidence, Stream fs );
    bool RequestOutstanding { get; }

  }
}
