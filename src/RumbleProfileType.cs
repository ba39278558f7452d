/*
 * Lists the kinds of rumble profile, with NONE as the zero default.
 */
namespace Sellaren
{
	public enum RumbleProfileType
	{
		NONE,
		Simple,
		SimpleLoop,
		Curve,
		CurveKeep
	}
}
