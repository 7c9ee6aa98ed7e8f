// Stand-in for the licence server behind 021's ILicenseService contract. It issues no
// certificate: every Authorize call gets an empty certificate, which the licence manager refuses.
using System;
using System.Net;
using System.ServiceModel;
using Solrotec.LicenseManager.Interface;

namespace LicenseServer
{
  [ServiceBehavior( InstanceContextMode = InstanceContextMode.Single )]
  public class RefusingLicenseService : ILicenseService
  {
    public LicenseResponse Authorize( LicenseRequest request )
    {
      Console.WriteLine( "Refused licence request for {0} (version {1}).", request.Email, request.AriusVersion );
      return new LicenseResponse();
    }

    /// <summary>
    /// Hosts the service with BasicHttpBinding at an http address on this machine (127.0.0.1).
    /// </summary>
    public static ServiceHost Open( Uri address )
    {
      IPAddress ip;
      if (address.Scheme != Uri.UriSchemeHttp || !IPAddress.TryParse( address.Host, out ip ) || !IPAddress.IsLoopback( ip ))
        throw new ArgumentException( "The licence server stand-in listens only on http://127.0.0.1:<port>/...", nameof( address ) );
      var host = new ServiceHost( new RefusingLicenseService() );
      host.AddServiceEndpoint( typeof( ILicenseService ), new BasicHttpBinding(), address );
      host.Open();
      return host;
    }
  }
}
