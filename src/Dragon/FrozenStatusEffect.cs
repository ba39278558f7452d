/*
 * Frozen status: on setup it adds movement and dodge speed modifiers to the character and slows
 * its animator and audio pitch. On end it removes the same modifiers and restores animator speed 1
 * and pitch 0.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class FrozenStatusEffect : StatusEffectData
	{
		[SerializeField]
		private int m_frozenAudioPitch = 0;
		[SerializeField]
		private ItemBonusEffect m_movementSpeedModifier = null;

		[SerializeField]
		private ItemBonusEffect m_dodgeSpeedModifier = null;

		[SerializeField]
		private float m_animatorSpeed = 0.5f;

		public override void SetupEffect(CharacterStatus character, bool isHuman)
		{
			base.SetupEffect(character, isHuman);

			character.RegisterBonusEffect(m_dodgeSpeedModifier);
			character.RegisterBonusEffect(m_movementSpeedModifier);

			character.SetAnimatorSpeed(m_animatorSpeed);
			character.SetFrozenAudioPitch(m_frozenAudioPitch);
		}

		/// <summary>
		/// Removes the same two modifier assets that SetupEffect registered, so the pair must stay
		/// matched.
		/// </summary>
		public override void EndEffect(CharacterStatus character)
		{
			base.EndEffect(character);
			character.UnregisterBonusEffect(m_dodgeSpeedModifier);
			character.UnregisterBonusEffect(m_movementSpeedModifier);

			character.SetAnimatorSpeed(1f);
			character.SetFrozenAudioPitch(0f);
		}
	}
}
