namespace Belnevan.Client.Common.Interfaces
{
	/// <summary>An array group. So, A[i] could be cum paid loss, A[i-1] could be inc losss (or B[i] on the same level of heirarchy).
    /// A entry could be used for articulation engine but not System Messages etc.
    /// The distinction is what is the source of the data (and it could be a formula in some cases)
    /// </summary>
	public interface IDataTables
	{
		/// <summary>
		/// Gives an accessor by array name.
		/// </summary>
		IDataAccessor this[string name]
		{
			get;
		}
	}
}
