namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Selects which period axis the GLM graph groups residuals by.
	/// </summary>
	public enum GlmGraphSource
	{
		ExposurePeriod,
		DevelopmentPeriod,
		CalendarPeriod,

		// The residual plots name the axis by their own graph: the exposure period plot is the
		// error term graph, the development period plot the averages, the calendar period plot
		// the residuals.
		ErrorTermGraph = ExposurePeriod,
		Average = DevelopmentPeriod,
		Residual = CalendarPeriod
	}
}
