namespace Belnevan.Client.Common.Interfaces
{
	/// <summary>
	/// Data similar to a http://en.wikipedia.org/wiki/MIME multipart/* entity. With heirarchical data structure.
	/// </summary>
	public interface IComputationResults
	{
		/// <summary>
		/// Indexing by name returns a nested result, which gives the hierarchy.
		/// </summary>
		IComputationResults this[string name] { get; }

		IDataTables Data { get; }
	}
}
