/*
 * Holds a selected item chosen from an enumerable of available ones.
 */
using System.Collections.Generic;

namespace Belnevan.Client.Common.Interfaces
{
	public interface IServiceSelector<T> where T : class
	{
		T Selected { get; set; }
		IEnumerable<T> Available { get; }
	}
}
