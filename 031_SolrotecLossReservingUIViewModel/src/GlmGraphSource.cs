namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Selects which period axis the GLM graph groups residuals by.
	/// </summary>
	public enum GlmGraphSource
	{
		ExposurePeriod,
		DevelopmentPeriod,
		CalendarPeriod
	}
}
