namespace LicenseManager
{
  /// <summary>
  /// Where the licence manager sends its messages; the program hands in its sink at start.
  /// </summary>
  public static class Logger
  {
    private static ILogger _logger;

    public static void Initialize( ILogger logger )
    {
      _logger = logger;
    }

    internal static void Log( string msg )
    {
      _logger?.Log( msg );
    }
  }
}
