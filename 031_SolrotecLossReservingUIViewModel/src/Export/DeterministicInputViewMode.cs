namespace Solrotec.LossReserving.UI.ViewModel.Export
{
	/// <summary>
	/// Defines a flag indicating whether data is presented in Cumulative or Incremental form. Only
	/// applicable for Cumulative only and Incremental only projects.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(Solrotec.LossReserving.UI.Infrastructure.EnumConverterWithEmptyMember<DeterministicInputViewMode>))]
	public enum DeterministicInputViewMode
	{
		/// <summary>
		/// Used as default value for mixed cumulative and incremental projects.
		/// </summary>
		NotApplicable,

		/// <summary>
		/// View the data in Cumulative form.
		/// </summary>
		Cumulative,

		/// <summary>
		/// View the data in Incremental form. Used as default value for Incremental only projects.
		/// </summary>
		Incremental
	}
}
