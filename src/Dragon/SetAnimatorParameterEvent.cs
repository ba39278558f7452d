/*
 * A TriggerEvent that sets one Animator parameter when fired. The parameter can be a bool (set
 * true, set false or toggled from its current value), a float, an int or a trigger. It is
 * addressed by a hash computed from m_parameterName in OnValidate and serialized, so a renamed
 * parameter takes effect only after the component is edited. The generic helpers dispatch on the
 * runtime type name of T, and every Animator call is skipped when no Animator is assigned.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetAnimatorParameterEvent : TriggerEvent
	{
		private enum ParameterType
		{
			Bool,
			Float,
			Int,
			Trigger
		}

		private enum StateChange
		{
			True,
			False,
			Toggle
		}

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private ParameterType m_parameterType;

		[SerializeField]
		private string m_parameterName;

		[SerializeField]
		private StateChange m_valueBool;

		[SerializeField]
		private float m_valueFloat;

		[SerializeField]
		private int m_valueInt;

		[SerializeField]
		private int m_animParameterID;

		/// <summary>
		/// The collider and sender arguments are not used; only the configured parameter matters.
		/// </summary>
		public override void Trigger(Collider collider, GameObject sender)
		{
			if (m_animator != null)
			{
				switch (m_parameterType)
				{
				case ParameterType.Bool:
				{
					bool value = false;
					// Toggle reads the current bool and writes its inverse, so false becomes true.
					// True and False set fixed values.
					value = ((m_valueBool != StateChange.Toggle) ? (m_valueBool == StateChange.True) : (!GetAnimationValue<bool>(m_animParameterID)));
					SetAnimationValue(m_animParameterID, value);
					break;
				}
				case ParameterType.Float:
					SetAnimationValue(m_animParameterID, m_valueFloat);
					break;
				case ParameterType.Int:
					SetAnimationValue(m_animParameterID, m_valueInt);
					break;
				case ParameterType.Trigger:
					SetAnimationValue(m_animParameterID);
					break;
				}
			}
		}

		protected void SetAnimationValue(int hash)
		{
			SetAnimationTrigger(hash);
		}

		protected void SetAnimationValue<T>(int hash, T value)
		{
			// Only bool, int and float are handled; other types log an error and set nothing.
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

		/// <summary>
		/// Unsupported types log an error and return default(T). For the supported types, the boxed
		/// result is unboxed back to T.
		/// </summary>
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
			return (T)value;
		}

		private void OnValidate()
		{
			// Runs in the editor when values change, keeping the stored hash in step with the
			// name.
			m_animParameterID = Animator.StringToHash(m_parameterName);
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
