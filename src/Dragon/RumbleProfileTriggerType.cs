/*
 * Three rumble trigger kinds, numbered 0 to 2 in declaration order.
 */
namespace Sellaren.Dragon
{
	public enum RumbleProfileTriggerType
	{
		Profile,
		Simple,
		Stop
	}
}
