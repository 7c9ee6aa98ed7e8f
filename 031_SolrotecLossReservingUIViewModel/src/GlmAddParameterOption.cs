/*
 * Forms an added GLM parameter can take: LevelConstant, Index, IndexSquared or LnIndex.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum GlmAddParameterOption
	{
		LevelConstant,
		Index,
		IndexSquared,
		LnIndex
	}
}
