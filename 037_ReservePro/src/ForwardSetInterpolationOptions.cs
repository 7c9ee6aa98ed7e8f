/*
 * Applies a stored set of interpolation options to a project by saving them there; Execute returns
 * 0 and does not use the result of the save.
 */
using Solrotec.ReservePro.ObjectModel;

internal class ForwardSetInterpolationOptions : ProjectForwardBase
{
	public ForwardSetInterpolationOptions(InterpolationOptions options)
	{
		this.m_options = options;
	}

	public override int Execute(Project project)
	{
		project.SaveInterpolationOptions(this.m_options);
		return 0;
	}

	private InterpolationOptions m_options;
}
