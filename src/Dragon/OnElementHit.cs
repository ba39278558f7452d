/*
 * Damage receiver that turns elemental hits into fire, ice and electricity UnityEvents set in the
 * inspector. A hit counts only if its DamageInfo names an owner that is a valid exploration player
 * whose character type is in m_allowedTypes. After any hit, valid or not, further hits are ignored
 * for m_timeToTriggerAgain seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Sellaren.Dragon
{
	public class OnElementHit : MonoBehaviour, IDamageable
	{
		[SerializeField]
		private UnityEvent OnFireHit = null;

		[SerializeField]
		private UnityEvent OnIceHit = null;

		[SerializeField]
		private UnityEvent OnElectricityHit = null;

		[System.Flags]
		public enum CharacterType
		{
			Human = 1 << 0,
			Dragon = 1 << 1,
		}

		[SerializeField]
		[EnumFlags]
		private CharacterType m_allowedTypes = CharacterType.Dragon;

		[SerializeField]
		private float m_timeToTriggerAgain = 1f;
		private bool m_canTrigger = true;

		private void OnEnable()
		{
			// Resets the cooldown flag, so a re-enabled object can trigger at once even if a
			// cooldown was cut short.
			m_canTrigger = true;
		}

		public virtual bool ConsumeSender(DamageInfo damageInfo)
		{
			return true;
		}

		protected void HitBy(ElementalType elementalType)
		{
			switch (elementalType)
			{
				case ElementalType.Fire:
					OnFireHit.Invoke();
					break;
				case ElementalType.Ice:
					OnIceHit.Invoke();
					break;
				case ElementalType.Electricity:
					OnElectricityHit.Invoke();
					// Other element types, such as poison, raise no event.
					break;
			}
		}

		public void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			if (!m_canTrigger)
			{
				return;
			}

			if (damageInfo.ownerOfAttack != null)
			{
				if (ValidateSender(damageInfo.ownerOfAttack))
				{
					HitBy(damageInfo.elementalType);
				}
			}
			else
			{
				Debug.LogError("Elemental attack is missing a owner when hitting:" + name);
			}

			// A coroutine can only start on an active, enabled behaviour, so an inactive object
			// skips the cooldown.
			if (isActiveAndEnabled)
			{
				StartCoroutine(DelayRetrigger());
			}
		}

		private IEnumerator DelayRetrigger()
		{
			m_canTrigger = false;
			yield return new WaitForSeconds(m_timeToTriggerAgain);
			m_canTrigger = true;
		}

		public bool CanRumble()
		{
			return false;
		}

		public int GetHealth()
		{
			return 0;
		}

		protected virtual bool ValidateSender(Transform sender)
		{
			bool test = false;
			if (Contains(CharacterType.Human) || Contains(CharacterType.Dragon))
			{
				// The non-short-circuit & makes both player checks run; with the default
				// Dragon-only mask, the human term is always false.
				test |= ValidatePlayer(sender, ExplorationCharacterType.Human) & Contains(CharacterType.Human);
				test |= ValidatePlayer(sender, ExplorationCharacterType.Dragon) & Contains(CharacterType.Dragon);
			}
			return test;
		}

		private bool ValidatePlayer(Transform sender, ExplorationCharacterType type)
		{
			Player player = null;
			if (DragonGlobalAccessor.DragonGame.IsValidExplorationPlayer(sender.gameObject, ref player))
			{
				return player.CharacterType == type;
			}

			return false;
		}

		private bool Contains(CharacterType type)
		{
			return (m_allowedTypes & type) == type;
		}
	}
}
