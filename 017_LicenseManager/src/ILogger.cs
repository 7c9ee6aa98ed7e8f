/*
 * Declares a one-method logger that receives each message as a string.
 */
namespace LicenseManager
{
  public interface ILogger
  {
    void Log( string msg );
  }
}
