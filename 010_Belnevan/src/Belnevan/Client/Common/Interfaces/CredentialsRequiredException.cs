/*
 * Exception that carries the ICredentialsSink to which credentials can be supplied.
 */
using System;

namespace Belnevan.Client.Common.Interfaces
{
	public class CredentialsRequiredException : Exception
	{
		public ICredentialsSink Channel
		{
			get;
			private set;
		}

		public CredentialsRequiredException(ICredentialsSink channel)
		{
			this.Channel = channel;
		}
	}
}
