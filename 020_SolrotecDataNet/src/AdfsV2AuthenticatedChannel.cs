/*
 * Obtains a bearer token for a resource in two steps: it requests a bearer SAML 2.0 token from a
 * WS-Trust 1.3 issuer, then posts that token's XML to the resource's Authorize endpoint and
 * returns the response body. Authenticate first tries the Kerberos endpoint with the current
 * Windows network credentials. If that throws SecurityTokenValidationException, it retries against
 * the username endpoint with the username and password stored by the base class. SetAdfsAuthority
 * can replace the default issuer root before authentication runs.
 */
using System;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;

namespace Solrotec.Data.Net
{
	internal class AdfsV2AuthenticatedChannel : AuthenticatedChannel
	{
		private Uri authority;

		public AdfsV2AuthenticatedChannel( Uri host )
			: base( host )
		{
			// Default issuer root that the endpoint paths resolve against; the trailing slash
			// keeps the adfs segment, e.g. 'services/trust/13/kerberosmixed' yields
			// '.../adfs/services/trust/13/kerberosmixed'.
			this.authority = new Uri( "https://sts.example/adfs/" );
		}

		protected override Task<string> Authenticate( Uri resourceUri )
		{
			var adfsServer = new Uri( this.authority, "services/trust/13/kerberosmixed" );
         GenericXmlSecurityToken token;

         try
         {
            token = GetToken( adfsServer.ToString(), resourceUri,
               KerberosBinding, c => c.Windows.ClientCredential = CredentialCache.DefaultNetworkCredentials );
         }
         catch ( SecurityTokenValidationException )
         {
            // Only a validation failure switches to username credentials; any other exception from
            // the Kerberos request reaches the caller.
            token = this.AuthenticateWithUsername( resourceUri );
         }

         return GetJWT( token, resourceUri );
		}
		private GenericXmlSecurityToken AuthenticateWithUsername( Uri resourceUri )
		{
			// With no stored username the caller gets CredentialsRequiredException carrying this
			// channel, whose SetCredentials fills the username and password fields.
			if ( this._username == null )
				throw new Belnevan.Client.Common.Interfaces.CredentialsRequiredException( this );

			return GetToken( new Uri( authority, "services/trust/13/usernamemixed" ).ToString(), resourceUri,
				UsernameBinding, c => { c.UserName.UserName = this._username; c.UserName.Password = this._password; } );
		}

		protected void SetAdfsAuthority( string authority )
		{
			var uri = new Uri( authority, UriKind.Absolute );
			this.authority = new Uri( uri, "/adfs/" );
		}

		private static GenericXmlSecurityToken GetToken( string issuer, Uri target, System.ServiceModel.Channels.Binding binding, Action<ClientCredentials> setCredentials )
		{
			using ( var factory = new WSTrustChannelFactory( binding, new EndpointAddress( new Uri( issuer ) ) ) )
			{
				factory.TrustVersion = TrustVersion.WSTrust13;
				setCredentials( factory.Credentials );

				WSTrustChannel channel = null;
				try
				{
					var rst = new RequestSecurityToken
					{
						RequestType = "http://schemas.microsoft.com/idfx/requesttype/issue",
						AppliesTo = new EndpointReference( target.AbsoluteUri ),
						TokenType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV2.0",
						KeyType = "http://schemas.microsoft.com/idfx/keytype/bearer"
					};
					channel = (WSTrustChannel) factory.CreateChannel();

					RequestSecurityTokenResponse rstr;
					// The cast assumes the issuer returns a GenericXmlSecurityToken, whose XML
					// GetJWT later posts.
					return (GenericXmlSecurityToken) channel.Issue( rst, out rstr );
				}
				finally
				{
					if ( channel != null )
						channel.Abort();
					// Channel and factory are aborted rather than closed, on success and on
					// failure alike.
					factory.Abort();
				}
			}
		}

		private static System.ServiceModel.Channels.Binding KerberosBinding
		{
			get
			{
				// The binding is loaded by name from application configuration, so an entry with
				// that name must exist there.
				return new System.ServiceModel.Channels.CustomBinding( "CustomBinding_IWSTrust13Async" );
			}
		}

		private static System.ServiceModel.Channels.Binding UsernameBinding
		{
			get
			{
				return new System.ServiceModel.Channels.CustomBinding( "Username_IWSTrust13Async" );
			}
		}

		private async Task<string> GetJWT( GenericXmlSecurityToken token, Uri serverUri )
		{
			using ( var client = new HttpClient() )
			{
				var resp = await client.PostAsync( new Uri( serverUri, "Authorize" ), new StringContent( token.TokenXml.OuterXml ) );
				if ( !resp.IsSuccessStatusCode )
					throw new InvalidOperationException( await resp.Content.ReadAsStringAsync() );
				return await resp.Content.ReadAsStringAsync();
			}
		}
	}
}
