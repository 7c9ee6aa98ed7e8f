using System;

namespace LicenseManager
{
  /// <summary>
  /// A certificate was refused: unreadable, expired, for another computer or e-mail, or none was issued.
  /// </summary>
  public class LicenseException : Exception
  {
    public LicenseException( string message ) : base( message ) { }
    public LicenseException( string message, Exception inner ) : base( message, inner ) { }
  }
}
