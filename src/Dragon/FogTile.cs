/*
 * A fog barrier that elemental hits of the allowed types can clear. While untriggered, its trigger
 * collider registers each Player inside as fog-blocked. Once health runs out, OnTriggered releases
 * those players, disables the collider and starts a shader shrink. A reset re-enables the collider
 * and grows the fog back. The visual is a single 0..1 value on a ShaderPropertyAnimator,
 * interpolated in Update over m_animationDuration seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class FogTile : CombatInducedAction
	{
		[SerializeField]
		[HideInInspector]
		private Collider m_collider;

		[SerializeField]
		[EnumFlags]
		private ElementalType m_elementalType;

		[SerializeField]
		private ShaderPropertyAnimator m_shaderAnimator;

		[SerializeField]
		private float m_animationDuration = 1.5f;

		private bool m_isAnimating;

		private float m_currentInitialAnimValue;

		private float m_currentTargetAnimValue;

		private float m_currentTime;

		private readonly List<Player> m_playersInside = new List<Player>();

		public override bool ConsumeSender(DamageInfo damageInfo)
		{
			// Returns false for elemental hits of an allowed type, and for any elemental hit once
			// the fog is cleared. Non-elemental hits get true.
			if (damageInfo.HasElementalType && (ValidElementalType(damageInfo) || base.CurrentState == CombatInducedAction.BinaryState.Triggered))
			{
				return false;
			}
			return true;
		}

		protected bool Conditions(Transform sender, DamageInfo damageInfo)
		{
			if (damageInfo.HasElementalType && damageInfo.elementalType == ElementalType.Fire)
			{
				return true;
			}
			return false;
		}

		public override void OnHit(Transform sender, int amount, DamageInfo damageInfo)
		{
			if (damageInfo.HasElementalType && ValidElementalType(damageInfo))
			{
				base.OnHit(sender, amount, damageInfo);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_collider = GetComponent<Collider>();
			StartGrowAnimation(true);
		}

		private void Update()
		{
			if (m_isAnimating)
			{
				// Example: with the default 1.5 s duration, a shrink from 1 reaches 0.5 after 0.75
				// s.
				float animate = Mathf.Lerp(m_currentInitialAnimValue, m_currentTargetAnimValue, m_currentTime / m_animationDuration);
				m_shaderAnimator.Animate = animate;
				if (animate >= 0f && animate <= 1f)
				{
					m_currentTime += Time.deltaTime;
				}
				else
				{
					m_isAnimating = false;
					m_currentTime = 0f;
				}
			}
		}

		protected override void OnTriggered()
		{
			base.OnTriggered();
			if ((bool)m_collider)
			{
				foreach (Player player in m_playersInside)
				{
					if (player != null)
					{
						player.RegisterFogBlocker(false);
					}
				}
				m_playersInside.Clear();
				m_collider.enabled = false;
			}
			StartShrinkAnimation();
		}

		protected override void OnUntriggered()
		{
			base.OnUntriggered();
			if ((bool)m_collider)
			{
				m_collider.enabled = true;
			}
			StartGrowAnimation();
		}

		/// <summary>
		/// All of the hit's flags must be included in m_elementalType. With Fire allowed, a Fire
		/// hit passes, but a hit that also carries another flag does not.
		/// </summary>
		private bool ValidElementalType(DamageInfo damageInfo)
		{
			return (damageInfo.elementalType & m_elementalType) == damageInfo.elementalType;
		}

		private void OnTriggerEnter(Collider other)
		{
			Player component = other.gameObject.GetComponent<Player>();
			if (component != null)
			{
				m_playersInside.Add(component);
				component.RegisterFogBlocker(true);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			Player component = other.gameObject.GetComponent<Player>();
			if (component != null)
			{
				m_playersInside.Remove(component);
				component.RegisterFogBlocker(false);
			}
		}

		private void StartGrowAnimation(bool forced = false)
		{
			if (forced)
			{
				m_shaderAnimator.Animate = 1f;
				return;
			}
			// If an animation is already running, this continues from the current shader value, so
			// reversing partway does not jump.
			m_currentInitialAnimValue = (m_isAnimating ? m_shaderAnimator.Animate : 0f);
			m_currentTargetAnimValue = 1f;
			m_currentTime = 0f;
			m_isAnimating = true;
		}

		private void StartShrinkAnimation()
		{
			// Same as growing but heading toward 0, and it starts from 1 when no animation is
			// running.
			m_currentInitialAnimValue = (m_isAnimating ? m_shaderAnimator.Animate : 1f);
			m_currentTargetAnimValue = 0f;
			m_currentTime = 0f;
			m_isAnimating = true;
		}
	}
}
