using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Belnevan.Client.Common;

namespace Solrotec.Data.Net
{
	/// <summary>
	/// Discovers the authority from the resource itself. A federation server uses the base WS-Trust
	/// path; anything else uses ADAL with the shared encrypted file cache.
	/// </summary>
	internal class AzureAuthenticatedChannel : AdfsV2AuthenticatedChannel
	{
      /// <summary>
      /// One cache file in the configuration directory, shared by every instance in the process.
      /// </summary>
      private static FileCache tokenCache = new FileCache( System.IO.Path.Combine( Utilities.ConfigurationDir, "TokenCache.dat" ) );

      private AuthenticationContext authCtx;
		private AuthenticationParameters authParams;
      private bool useBaseImplementation = false;

		public AzureAuthenticatedChannel( Uri host )
			: base( host )
		{
		}

		protected override async Task<string/*JWT*/> Authenticate( Uri resourceUri )
		{
         // Discovery runs once per instance. If the discovery request itself throws, nothing is
         // stored and the next call tries again.
         if ( this.authParams == null )
            // we will first discover and initialize our authentication support (very expensive)
            await Task.Run( async () =>
            {
               // if there is a service at 'resourceUri', we can get the azure authority
               AuthenticationParameters ap = await AuthenticationParameters.CreateFromResourceUrlAsync( resourceUri );

               // service platforms achived a certain age; they may not have Azure authorization, so we will look in the tokenCache
               // for a specific instance of a recent login
               ap.Authority = LookupSpecificFromCache( ap.Authority, ap.Resource );

               // If the Azure authority authenticates us; we will instance a class member AuthenticationContext.
               // otherwise, we will assume ADFS authentication
               if ( this.IsAdfsAuthority( ap.Authority ) )
               {
                  SetAdfsAuthority( ap.Authority );
                  this.useBaseImplementation = true;
               }
               else
                  this.authCtx = new AuthenticationContext( ap.Authority, tokenCache );

               // assign class member so that future calls to this method are authenticated against the token
               this.authParams = ap;
            } );

         // On the federation path the token is requested for the discovered resource, not for the
         // request URI.
         if ( this.useBaseImplementation )
            return await base.Authenticate( new Uri( this.authParams.Resource ) );
         else
         {
            var result = await this.authCtx.AcquireTokenAsync(
               this.authParams.Resource,
               "00000000-0000-0000-0000-000000000000", //the ClientID for Arius, the azure account
               new Uri( "http://client.example/app" ),
               new PlatformParameters( PromptBehavior.Auto )
            );
            return result.AccessToken;
         }
		}

      /// <summary>
      /// The first cached entry for the same resource wins; with none, the discovered authority is
      /// kept.
      /// </summary>
      private string LookupSpecificFromCache( string original, string resource )
		{
			foreach ( var item in tokenCache.ReadItems() )
				if ( item.Resource == resource )
					return item.Authority;
			return original;
		}

      private bool IsAdfsAuthority( string authority )
		{
			var uri = new Uri( authority, UriKind.Absolute );
			return string.Equals( "adfs", uri.Segments.Select( s => s.Trim( '/' ) ).Where( s => !string.IsNullOrWhiteSpace( s ) ).FirstOrDefault(), StringComparison.OrdinalIgnoreCase );
		}
	}
}
