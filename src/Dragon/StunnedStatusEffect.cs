/*
 * Stun status whose only custom step is ending the stunned animation when the effect ends.
 */
namespace Sellaren.Dragon
{
    public class StunnedStatusEffect : StatusEffectData
	{
		public override void EndEffect(CharacterStatus character)
		{
			character.EndStunnedAnimation();
		}
	}
}
