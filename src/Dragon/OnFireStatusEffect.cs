/*
 * Burning status: SetupEffect and ResetEffect arm the special timer with m_damageFrequency. Each
 * ExecuteSpecial applies m_damageAmount damage and re-arms the timer for the next interval.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OnFireStatusEffect : StatusEffectData
	{
		[SerializeField]
		private float m_damageFrequency = 1f;

		[SerializeField]
		private int m_damageAmount = 5;

		public override void SetupEffect(CharacterStatus character, bool isHuman)
		{
			base.SetupEffect(character, isHuman);
			character.SetEffectSpecialTimer(m_damageFrequency);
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
	}
}
