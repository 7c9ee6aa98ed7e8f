// Stand-in for the licence server: LicenseServer.exe <port | http://127.0.0.1:<port>/path>
// hosts the refusing licence service until the process is stopped (Ctrl+C).
using System;
using System.Threading;

namespace LicenseServer
{
  public static class Program
  {
    public static int Main( string[] args )
    {
      int port;
      Uri address;
      if (args.Length == 1 && int.TryParse( args[0], out port ))
        address = new Uri( $"http://127.0.0.1:{port}/LicenseService" );
      else if (args.Length != 1 || !Uri.TryCreate( args[0], UriKind.Absolute, out address ) || !address.IsLoopback)
      {
        Console.Error.WriteLine( "usage: LicenseServer.exe <port | http://127.0.0.1:<port>/path>" );
        return 2;
      }

      using (RefusingLicenseService.Open( address ))
      {
        Console.WriteLine( "Licence server stand-in at {0}; it refuses every request. Ctrl+C stops it.", address );
        Thread.Sleep( Timeout.Infinite );
      }
      return 0;
    }
  }
}
