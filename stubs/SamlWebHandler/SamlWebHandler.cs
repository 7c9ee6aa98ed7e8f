// Stand-in for the interactive SAML portal sign-in (a browser window), which is not rebuilt.
// It refuses with a clear error; a run signs in through a pre-written AESamlToken.dat instead.
using System;

namespace Solrotec.Data.Net.Saml
{
	public class SamlWebHandler
	{
		public string Token { get; private set; }

		public void Authenticate(Uri portal)
		{
			throw new NotSupportedException("Interactive SAML sign-in at " + portal + " is not available here; write the token file AESamlToken.dat in the configuration folder instead.");
		}
	}
}
