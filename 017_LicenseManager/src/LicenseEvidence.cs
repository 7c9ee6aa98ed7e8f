namespace LicenseManager
{
  /// <summary>
  /// What the user offers to get a certificate: an e-mail address to ask the licence server
  /// with, or a certificate file (which the licence manager refuses).
  /// </summary>
  public class LicenseEvidence
  {
    public string Email { get; private set; }
    public string LicenseFile { get; private set; }

    public static LicenseEvidence FromEmail( string email )
    {
      return new LicenseEvidence { Email = email };
    }

    public static LicenseEvidence FromFile( string fileName )
    {
      return new LicenseEvidence { LicenseFile = fileName };
    }
  }
}
