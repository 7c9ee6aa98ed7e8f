/*
 * Exception for a data set that cannot be found, with an optional message.
 */
using System;

namespace Solrotec.Data.Interfaces
{
	public class DatasetNotFoundException : Exception
	{
		public DatasetNotFoundException()
		{

		}

		public DatasetNotFoundException(string message)
			: base(message)
		{

		}
	}
}
