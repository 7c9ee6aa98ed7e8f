using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Solrotec.LicenseManager.Interface;

namespace LicenseManager
{
  /// <summary>
  /// Keeps the licence certificate in a folder (the program's configuration folder), encrypted
  /// for the current user with the system's data protection, beside a marker file that records an
  /// outstanding offline request.
  /// </summary>
  public class AppDataCertificateStore : ICertificateStorage
  {
    private readonly string _dir;

    public AppDataCertificateStore( string dir )
    {
      _dir = dir;
    }

    private string CertificatePath => Path.Combine( _dir, "license.cert" );
    private string RequestPath => Path.Combine( _dir, "license.request" );

    public void StoreCertificate( IAriusCertificate cert )
    {
      var certificate = cert as AriusCertificate;
      if (certificate == null)
        throw new ArgumentException( "Only a certificate read by the licence manager can be stored.", nameof( cert ) );
      Directory.CreateDirectory( _dir );
      using (var fs = EncryptStream( File.Create( CertificatePath ) ))
        AriusCertificateDataObject.Serializer.Serialize( fs, certificate.Data );
    }

    /// <summary>
    /// The stored certificate, unchecked, or null when none is stored.
    /// </summary>
    public IAriusCertificate LoadCertificate()
    {
      if (!File.Exists( CertificatePath ))
        return null;
      using (var fs = DecryptStream( File.OpenRead( CertificatePath ) ))
        return LoadStream( fs );
    }

    public void ClearCertificate()
    {
      if (File.Exists( CertificatePath ))
        File.Delete( CertificatePath );
    }

    public bool RequestOutstanding
    {
      get { return File.Exists( RequestPath ); }
      set
      {
        if (value)
        {
          Directory.CreateDirectory( _dir );
          File.WriteAllText( RequestPath, DateTime.Now.ToString( "o" ) );
        }
        else if (File.Exists( RequestPath ))
          File.Delete( RequestPath );
      }
    }

    /// <summary>
    /// What is written to the returned stream reaches the given one, encrypted, when the returned
    /// stream is closed; that closes the given one too.
    /// </summary>
    public Stream EncryptStream( Stream stream )
    {
      return new ProtectingStream( stream );
    }

    /// <summary>
    /// Reads and closes the given stream; returns its decrypted content.
    /// </summary>
    public Stream DecryptStream( Stream stream )
    {
      using (stream)
      using (var ms = new MemoryStream())
      {
        stream.CopyTo( ms );
        return new MemoryStream( ProtectedData.Unprotect( ms.ToArray(), null, DataProtectionScope.CurrentUser ) );
      }
    }

    /// <summary>
    /// Reads a plain certificate (XML) from the stream, unchecked; the stream stays open.
    /// </summary>
    public IAriusCertificate LoadStream( Stream fs )
    {
      string xml;
      using (var reader = new StreamReader( fs, Encoding.UTF8, true, 4096, true ))
        xml = reader.ReadToEnd();

      AriusCertificateDataObject data;
      try
      {
        data = xml.FromXml<AriusCertificateDataObject>( AriusCertificateDataObject.Serializer );
      }
      catch (InvalidOperationException ex)
      {
        throw new LicenseException( "This is not a licence certificate.", ex );
      }
      if (data == null)
        throw new LicenseException( "The licence certificate is empty." );
      return new AriusCertificate( data );
    }

    private sealed class ProtectingStream : MemoryStream
    {
      private Stream _target;

      public ProtectingStream( Stream target )
      {
        _target = target;
      }

      protected override void Dispose( bool disposing )
      {
        if (disposing && _target != null)
        {
          var bytes = ProtectedData.Protect( ToArray(), null, DataProtectionScope.CurrentUser );
          _target.Write( bytes, 0, bytes.Length );
          _target.Dispose();
          _target = null;
        }
        base.Dispose( disposing );
      }
    }
  }
}
