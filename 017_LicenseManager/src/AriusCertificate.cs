using System;
using System.Linq;
using Solrotec.LicenseManager.Interface;

namespace LicenseManager
{
  /// <summary>
  /// A licence certificate as the licence server issues it (021's AriusCertificateDataObject),
  /// with the checks that decide whether it may be used on this computer.
  /// </summary>
  public class AriusCertificate : IAriusCertificate
  {
    static AriusCertificate()
    {
      // Mono has no System.Management, so ComputerId's UUID and OS lookups throw there. In batch
      // mode both stay empty, which narrows the machine match to the name and MAC addresses.
      if (Type.GetType( "Mono.Runtime" ) != null)
        ComputerId.IsRunningInBatch = true;
    }

    public AriusCertificate( AriusCertificateDataObject data )
    {
      Data = data ?? throw new ArgumentNullException( nameof( data ) );
    }

    public AriusCertificateDataObject Data { get; private set; }

    public string Email => Data.EmailAddress;
    public DateTime Expiration => Data.Expiration;
    public int GracePeriod => Data.GracePeriod;

    /// <summary>
    /// The computer this runs on (through here, so that the Mono setting above is made first).
    /// </summary>
    internal static ComputerId ThisComputer()
    {
      return new ComputerId();
    }

    public bool IsExpired()
    {
      return DateTime.Now > Expiration;
    }

    /// <summary>
    /// Days of grace left: the whole grace period before expiry, 0 once it has run out.
    /// </summary>
    public int GraceLeft()
    {
      if (!IsExpired())
        return GracePeriod;
      var left = Expiration.AddDays( GracePeriod ) - DateTime.Now;
      return Math.Max( 0, (int)Math.Ceiling( left.TotalDays ) );
    }

    public void Validate()
    {
      if (IsExpired() && GraceLeft() <= 0)
        throw new LicenseException( $"The licence certificate expired on {Expiration:d}." );

      bool sameComputer;
      try
      {
        sameComputer = Data.ComputerId != null && ComputerIdMatcher.Validate( ThisComputer().GetData(), Data.ComputerId );
      }
      catch (Exception ex) when (!(ex is LicenseException))
      {
        throw new LicenseException( "This computer cannot be identified: " + ex.Message, ex );
      }
      if (!sameComputer)
        throw new LicenseException( "The licence certificate was issued for another computer." );

      if (string.IsNullOrWhiteSpace( Email ) || !Email.Contains( "@" ))
        throw new LicenseException( "The licence certificate names no e-mail address." );
    }

    public bool IsValid()
    {
      try
      {
        Validate();
        return true;
      }
      catch (LicenseException)
      {
        return false;
      }
    }

    /// <summary>
    /// True when the certificate is valid and holds an unexpired licence entry of that name.
    /// </summary>
    public bool IsLicensed( string context )
    {
      return Entry( context ) != null && IsValid();
    }

    /// <summary>
    /// The parameter of a licensed entry (e.g. the DataServer URL), else null.
    /// </summary>
    public string GetValue( string context )
    {
      return IsLicensed( context ) ? Entry( context ).Parameter : null;
    }

    private LicenseEntry Entry( string context )
    {
      return (Data.Licenses ?? new LicenseEntry[0])
        .FirstOrDefault( l => l.Name == context && (l.Expires == null || l.Expires > DateTime.Now) );
    }
  }
}
