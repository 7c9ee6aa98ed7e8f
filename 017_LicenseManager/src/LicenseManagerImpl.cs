using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using Solrotec.LicenseManager.Interface;

namespace LicenseManager
{
  /// <summary>
  /// Gets, checks and keeps the licence certificate: from the store or from the licence server
  /// (021's ILicenseService over WCF at the address it is given), and writes offline request
  /// files. Only a stored certificate that passes its checks is handed out; a certificate file is
  /// refused, and no answer from the server counts as a licence.
  /// </summary>
  public class LicenseManagerImpl : ILicenseManager
  {
    private readonly ICertificateStorage _storage;
    private readonly string _licenseServer;

    public LicenseManagerImpl( ICertificateStorage storage, string licenseServer )
    {
      _storage = storage;
      _licenseServer = licenseServer;
    }

    public string AriusVersion { get; set; }

    public bool RequestOutstanding => _storage.RequestOutstanding;

    /// <summary>
    /// The stored certificate when it is valid. Otherwise, or when forced, the interaction is
    /// asked; then the stored certificate counts only if it is valid.
    /// Returns null when there is no valid certificate.
    /// </summary>
    public IAriusCertificate GetCertificate( Func<ILicenseManager, IAriusCertificate, IAriusCertificate> interaction, bool force )
    {
      IAriusCertificate stored;
      var valid = LoadValidCertificate( out stored );
      if (valid != null && !force)
        return valid;
      if (interaction != null && interaction( this, stored ) != null)
        valid = LoadValidCertificate( out stored );
      return valid;
    }

    private IAriusCertificate LoadValidCertificate( out IAriusCertificate stored )
    {
      stored = null;
      try
      {
        stored = _storage.LoadCertificate();
      }
      catch (Exception ex)
      {
        Logger.Log( "The stored licence certificate cannot be read: " + ex.Message );
        return null;
      }
      if (stored == null)
        return null;
      try
      {
        stored.Validate();
        return stored;
      }
      catch (LicenseException ex)
      {
        Logger.Log( "The stored licence certificate is refused: " + ex.Message );
        return null;
      }
    }

    /// <summary>
    /// Always throws LicenseException: certificates are issued by the licence server, and nothing
    /// here can tell a certificate the server issued from one written by hand, so none read from
    /// a file or stream is installed.
    /// </summary>
    public IAriusCertificate InstallCertificate( LicenseEvidence evidence, Stream fs )
    {
      throw new LicenseException( "A licence certificate read from a file is refused: certificates are issued by the licence server, "
        + "and this licence manager cannot tell an issued one from one written by hand. Request the licence with your e-mail address instead." );
    }

    public void ClearStoredCertificate()
    {
      _storage.ClearCertificate();
      Logger.Log( "Licence certificate removed." );
    }

    public IAriusCertificate LoadFile( string fileName )
    {
      using (var fs = File.OpenRead( fileName ))
        return InstallCertificate( LicenseEvidence.FromFile( fileName ), fs );
    }

    /// <summary>
    /// Asks the licence server for this e-mail and computer. A refusal (a fault or no
    /// certificate) gives LicenseException, and so does a certificate in the answer, which
    /// InstallCertificate refuses; an unreachable or unset server gives a CommunicationException
    /// or TimeoutException.
    /// </summary>
    public IAriusCertificate FetchFromServer( LicenseEvidence evidence )
    {
      if (string.IsNullOrWhiteSpace( _licenseServer ))
        throw new EndpointNotFoundException( "No licence server address is set (ARIUS_LICENSE_SERVER)." );

      var request = NewRequest( evidence );
      var address = new EndpointAddress( _licenseServer );
      var binding = new BasicHttpBinding( address.Uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None );
      var factory = new ChannelFactory<ILicenseService>( binding, address );
      LicenseResponse response;
      try
      {
        response = factory.CreateChannel().Authorize( request );
      }
      catch (FaultException ex)
      {
        throw new LicenseException( "The licence server refused: " + ex.Message, ex );
      }
      finally
      {
        factory.Abort();
      }

      if (string.IsNullOrWhiteSpace( response?.Certificate ))
        throw new LicenseException( $"The licence server issued no certificate for {evidence.Email}." );
      using (var ms = new MemoryStream( Encoding.UTF8.GetBytes( response.Certificate ) ))
        return InstallCertificate( evidence, ms );
    }

    /// <summary>
    /// Writes the request the server would get (e-mail, computer, version) as XML, for sending
    /// by hand, and notes that a request is outstanding.
    /// </summary>
    public void SaveRequest( LicenseEvidence evidence, Stream fs )
    {
      var request = NewRequest( evidence );
      using (var writer = new StreamWriter( fs, new UTF8Encoding( false ), 4096, true ))
        LicenseRequest.Serializer.Serialize( writer, request );
      _storage.RequestOutstanding = true;
    }

    private LicenseRequest NewRequest( LicenseEvidence evidence )
    {
      return new LicenseRequest
      {
        Email = evidence.Email,
        ComputerId = AriusCertificate.ThisComputer().ToXml(),
        AriusVersion = AriusVersion
      };
    }
  }
}
