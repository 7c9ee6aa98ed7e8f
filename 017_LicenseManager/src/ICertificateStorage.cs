/*
 * Declares storage for one certificate: store, load and clear it, track an outstanding request,
 * and encrypt, decrypt or load streams.
 */
using System.IO;

namespace LicenseManager
{
  public interface ICertificateStorage
  {
    void StoreCertificate( IAriusCertificate cert );
    IAriusCertificate LoadCertificate();
    void ClearCertificate();
    bool RequestOutstanding { get; set; }
    Stream EncryptStream( Stream stream );
    Stream DecryptStream( Stream stream );
    IAriusCertificate LoadStream(Stream fs);
  }
}
