using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solrotec.Data.Net
{
   /// <summary>
   /// A channel that sends requests to its host with a bearer token.
   /// </summary>
   internal interface IAuthenticatedChannel
   {
      Uri Host { get; }

      Task<HttpResponseMessage> SendRequest( HttpRequestMessage request, TimeSpan timeout );

      Task<HttpResponseMessage> SendRequest( HttpRequestMessage request, TimeSpan timeout, IProgress<string> progMon );
   }
}
