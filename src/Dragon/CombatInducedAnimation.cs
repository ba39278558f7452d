/*
 * Adds Animator and sound feedback to CombatInducedAction. On trigger it plays a sound and sets
 * one bool parameter true, and on reset it sets that bool false. On enable it re-applies the bool
 * while triggered. The sound and parameter IDs are hashed from their names in OnValidate and
 * serialized, so they change only when the component is edited. The generic Set/GetAnimationValue
 * helpers pick the Animator call by the runtime type name of T and skip the call when no Animator
 * is assigned.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class CombatInducedAnimation : CombatInducedAction
	{
		[SerializeField]
		private string m_sndTriggeredEvent;

		[SerializeField]
		private string m_animTriggeredEvent;

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		[HideInInspector]
		private int m_sndTriggeredEventID;

		[SerializeField]
		[HideInInspector]
		private int m_animTriggeredEventID;

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_animator != null)
			{
				// Re-applies the triggered bool so the animator matches the current state when the
				// object becomes active again.
				if (base.CurrentState == CombatInducedAction.BinaryState.Triggered)
				{
					SetAnimationValue(m_animTriggeredEventID, true);
				}
			}
		}

		protected override void OnTriggered()
		{
			base.OnTriggered();
			PlayAudio(m_sndTriggeredEventID);
			SetAnimationValue(m_animTriggeredEventID, true);
		}

		protected override void OnTriggeredSilently()
		{
			base.OnTriggeredSilently();
			SetAnimationValue(m_animTriggeredEventID, true);
		}

		protected override void OnUntriggered()
		{
			base.OnUntriggered();
			SetAnimationValue(m_animTriggeredEventID, false);
		}

		protected void SetAnimationValue(int hash)
		{
			SetAnimationTrigger(hash);
		}

		protected void SetAnimationValue<T>(int hash, T value)
		{
			// Only bool, int and float are supported, and T is boxed through object for the cast.
			// For example, SetAnimationValue(id, true) lands in SetAnimationBool. Any other type
			// only logs an error.
			switch (typeof(T).Name)
			{
			case "Boolean":
				SetAnimationBool(hash, (bool)(object)value);
				break;
			case "Int32":
				SetAnimationInteger(hash, (int)(object)value);
				break;
			case "Single":
				SetAnimationFloat(hash, (float)(object)value);
				break;
			default:
				Debug.LogError("An invalid type was used to set an animation value.");
				break;
			}
		}

		protected T GetAnimationValue<T>(int hash)
		{
			object value = null;
			switch (typeof(T).Name)
			{
			case "Boolean":
				value = GetAnimationBool(hash);
				break;
			case "Int32":
				value = GetAnimationInteger(hash);
				break;
			case "Single":
				value = GetAnimationFloat(hash);
				break;
			default:
				Debug.LogError("An invalid type was used to get an animation value.");
				return default(T);
			}
			// The boxed value is exactly the type named in the matching case, so this unboxing
			// cast matches T.
			return (T)value;
		}

		protected virtual void OnValidate()
		{
			m_sndTriggeredEventID = Fabric.EventManager.GetIDFromEventName(m_sndTriggeredEvent);
			m_animTriggeredEventID = Animator.StringToHash(m_animTriggeredEvent);
		}

		private void SetAnimationTrigger(int hash)
		{
			if (m_animator != null)
			{
				m_animator.SetTrigger(hash);
			}
		}

		private void SetAnimationBool(int hash, bool value)
		{
			if (m_animator != null)
			{
				m_animator.SetBool(hash, value);
			}
		}

		private void SetAnimationFloat(int hash, float value)
		{
			if (m_animator != null)
			{
				m_animator.SetFloat(hash, value);
			}
		}

		private void SetAnimationInteger(int hash, int value)
		{
			if (m_animator != null)
			{
				m_animator.SetInteger(hash, value);
			}
		}

		/// <summary>
		/// Jumps the Animator straight to a state hash on a layer at a normalized time, bypassing
		/// parameters and transitions.
		/// </summary>
		protected void ForceAnimationState(int stateHash, int layer = 0, float normalizedTime = 0f)
		{
			if (m_animator != null)
			{
				m_animator.Play(stateHash, layer, normalizedTime);
			}
		}

		private bool GetAnimationBool(int hash)
		{
			if (m_animator != null)
			{
				return m_animator.GetBool(hash);
			}
			return false;
		}

		private float GetAnimationFloat(int hash)
		{
			if (m_animator != null)
			{
				return m_animator.GetFloat(hash);
			}
			return 0f;
		}

		private int GetAnimationInteger(int hash)
		{
			if (m_animator != null)
			{
				return m_animator.GetInteger(hash);
			}
			return 0;
		}
	}
}
