/*
 * Handles elemental hits the same way as OnElementHit, but ConsumeSender returns false instead of
 * true.
 */
namespace Sellaren.Dragon
{
	public class OnElementHitNonConsuming : OnElementHit
	{
		public override bool ConsumeSender(DamageInfo damageInfo)
		{
			return false;
		}
	}
}
