/*
 * Two control modes; Stationary is value 0 and so the default.
 */
namespace Sellaren.Dragon
{
	public enum ControlType
	{
		Stationary,
		Strafing
	}
}
