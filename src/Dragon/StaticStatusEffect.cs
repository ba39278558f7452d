/*
 * Shock status: each ExecuteSpecial damages the other CharacterStatus components found within
 * m_shockRadius on m_affectedLayers. It then plays the shock animation on the affected character
 * and re-arms the special timer. EndEffect stops the animation.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class StaticStatusEffect : StatusEffectData
	{
		/// <summary>
		/// Shared buffer for the overlap query; OverlapSphereNonAlloc stores at most 20 colliders
		/// per call and drops the rest.
		/// </summary>
		Collider[] m_colliderCache = new Collider[20];

		[SerializeField]
		private LayerMask m_affectedLayers;

		[SerializeField]
		private float m_shockFrequency = 1f;

		[SerializeField]
		private float m_shockRadius = 5f;

		[SerializeField]
		private int m_shockDamageAmount = 5;

		public override void SetupEffect(CharacterStatus character, bool isHuman)
		{
			base.SetupEffect(character, isHuman);
			character.SetEffectSpecialTimer(m_shockFrequency);
		}

		public override void ResetEffect(CharacterStatus character)
		{
			base.ResetEffect(character);
			character.SetEffectSpecialTimer(m_shockFrequency);
		}


		public override void EndEffect(CharacterStatus character)
		{
			base.EndEffect(character);
			character.EndShockAnimation();
		}

		public override void ExecuteSpecial(CharacterStatus character)
		{
			int targets = Physics.OverlapSphereNonAlloc(character.transform.position, m_shockRadius, m_colliderCache, m_affectedLayers);

			for (int i = 0; i < targets; i++)
			{
				CharacterStatus checkCharacter = m_colliderCache[i].GetComponent<CharacterStatus>();
				// Skips the character carrying the effect, so it does not shock itself.
				if (checkCharacter != null && character != checkCharacter)
				{
					checkCharacter.ApplyEffectDamage(m_shockDamageAmount);
				}
			}

			character.PlayShockAnimation();
			character.SetEffectSpecialTimer(m_shockFrequency);
		}
	}
}
