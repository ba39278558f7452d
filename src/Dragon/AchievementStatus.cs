/*
 * Progress state of a saved achievement; updates stop once Complete.
 */
namespace Sellaren.Dragon
{
	public enum AchievementStatus
	{
		NotStarted,
		PartialCompletion,
		Complete
	}
}
