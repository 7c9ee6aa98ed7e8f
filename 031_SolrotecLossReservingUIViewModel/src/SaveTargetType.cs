/*
 * Tells whether a save goes to a Project or a Template; Project is the default.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum SaveTargetType
	{
		Project,
		Template
	}
}
