/*
 * Base for channels that send HTTP requests with a cached bearer token, which each subclass
 * obtains through Authenticate. SendRequest builds an HttpClient rooted at the host and
 * authenticates when no token is cached. It then attaches the token and sends the request. On a
 * 401 with a token taken from the cache, it authenticates again once and resends a cloned GET.
 * SetCredentials stores the username and password in protected fields that subclasses read. Failed
 * responses become exceptions built from a ServerFault body.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Belnevan.Client.Common.Interfaces;
using System.Runtime.Serialization.Formatters;

namespace Solrotec.Data.Net
{
   internal abstract class AuthenticatedChannel : IAuthenticatedChannel, ICredentialsSink
   {
      private readonly Uri host;

      /// <summary>
      /// Kept across calls; null or empty makes the next SendRequest authenticate first.
      /// </summary>
      private string securityToken;

      protected AuthenticatedChannel( Uri host )
      {
         this.host = host;
      }

      public Uri Host { get { return this.host; } }

      public Task<HttpResponseMessage> SendRequest( HttpRequestMessage request, TimeSpan timeout )
      {
         return this.SendRequest( request, timeout, null );
      }

		public void SetCredentials( string username, string password )
		{
			// Whitespace-only usernames are rejected, but an empty password is accepted; only a
			// null password is refused.
			if ( string.IsNullOrWhiteSpace( username ) )
				throw new ArgumentNullException( "username" );
			if ( password == null )
				throw new ArgumentNullException( "password" );

			this._username = username;
			this._password = password;
		}

      protected string _username;
		protected string _password;

      public async Task<HttpResponseMessage> SendRequest( HttpRequestMessage request, TimeSpan timeout, IProgress<string> progMon )
      {
         using ( var client = this.CreateHttpClient( progMon ) )
         {
            client.Timeout = timeout;
            var fresh = false;
            if ( string.IsNullOrEmpty( this.securityToken ) )
            {
               // Surrounding double quotes are stripped, e.g. a returned text of "abc" with quotes
               // is stored as abc.
               this.securityToken = ( await this.Authenticate( request.RequestUri ) ).Trim( '\"' );
               fresh = true;
            }

            request.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", this.securityToken );
            var resp = await client.SendAsync( request );
            // The retry runs only when the token came from the cache; a 401 on a token obtained in
            // this same call is returned without retrying.
            if ( resp.StatusCode == System.Net.HttpStatusCode.Unauthorized && !fresh )
            {
               // A request message cannot be sent twice, so a copy is used; for non-GET requests
               // the copy is null and the 401 response stays.
               var cloned = CloneRequest( request );
               if ( cloned != null )
               {
                  this.securityToken = ( await this.Authenticate( cloned.RequestUri ) ).Trim( '\"' );
                  cloned.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", this.securityToken );
                  resp = await client.SendAsync( cloned );
               }
            }

            // HandleError always throws, so the return below is reached only for success status
            // codes.
            if ( !resp.IsSuccessStatusCode )
               await this.HandleError( resp );

            return resp;
         }
      }

      public static HttpRequestMessage CloneRequest( HttpRequestMessage request )
      {
         // Content is never copied, and any method other than GET yields null instead of a copy.
         if ( request.Method != HttpMethod.Get )
            return null;

         var result = new HttpRequestMessage( request.Method, request.RequestUri );
         result.Version = request.Version;

         if ( request.Headers != null )
            foreach ( var header in request.Headers )
               result.Headers.Add( header.Key, header.Value );

         if ( request.Properties != null )
            foreach ( var prop in request.Properties.Keys )
               result.Properties.Add( prop, request.Properties[ prop ] );

         return result;
      }

      protected abstract Task<string> Authenticate( Uri resourceUri );

      private HttpClient CreateHttpClient( IProgress<string> progMon )
      {
         HttpClient result;

         if ( progMon != null )
         {
            var handler = new ProgressMessageHandler( new HttpClientHandler() );
            // Constructing the throttle subscribes it to the handler's send and receive events,
            // which report to progMon.
            var monitor = new HttpProgressThrottle( handler, progMon );
            // BaseAddress lets request URIs be given relative to the host.
            result = new HttpClient( handler ) { BaseAddress = this.host };
         }
         else
            result = new HttpClient() { BaseAddress = this.host };

         result.DefaultRequestHeaders.Accept.Clear();
         result.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );

         return result;
      }

      private async Task HandleError( HttpResponseMessage resp )
      {
         var faultReader = resp.Content.ReadAsAsync<ServerFault>();
         var fault = await faultReader;
         // Only the server's exception message is kept; the status code and other fault details
         // are dropped.
         throw new Exception( fault.ExceptionMessage );
      }
   }
}
