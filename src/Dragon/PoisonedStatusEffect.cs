/*
 * Poison status: on setup it registers movement and dodge speed modifiers, slows the animator and
 * arms the special timer. Each ExecuteSpecial deals m_damageAmount and re-arms the timer with
 * m_damageFrequency. ResetEffect re-arms only the timers and leaves the modifiers registered.
 * EndEffect removes the modifiers and restores animator speed 1.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PoisonedStatusEffect : StatusEffectData
	{
		[SerializeField]
		private ItemBonusEffect m_movementSpeedModifier = null;

		[SerializeField]
		private ItemBonusEffect m_dodgeSpeedModifier = null;

		[SerializeField]
		private float m_damageFrequency = 1f;

		[SerializeField]
		private int m_damageAmount = 5;

		[SerializeField]
		private float m_animatorSpeed = 0.5f;

		public override void SetupEffect(CharacterStatus character, bool isHuman)
		{
			base.SetupEffect(character, isHuman);
			character.SetEffectSpecialTimer(m_damageFrequency);

			character.RegisterBonusEffect(m_dodgeSpeedModifier);
			character.RegisterBonusEffect(m_movementSpeedModifier);

			character.SetAnimatorSpeed(m_animatorSpeed);
		}

		public override void ResetEffect(CharacterStatus character)
		{
			base.ResetEffect(character);
			character.SetEffectSpecialTimer(m_damageFrequency);
		}

		public override void ExecuteSpecial(CharacterStatus character)
		{
			character.ApplyEffectDamage(m_damageAmount);
			character.SetEffectSpecialTimer(m_damageFrequency);
		}

		public override void EndEffect(CharacterStatus character)
		{
			base.EndEffect(character);
			character.UnregisterBonusEffect(m_dodgeSpeedModifier);
			character.UnregisterBonusEffect(m_movementSpeedModifier);

			character.SetAnimatorSpeed(1f);
		}

	}
}
