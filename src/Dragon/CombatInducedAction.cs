/*
 * Turns hits into a state change. The object has health, and once the current exploration player
 * wears it down, its BinaryGatedAction state switches to Triggered. It can switch back after a
 * delay and refills its health on reset. OnHit filters who may hit and plays interaction audio,
 * Hurt subtracts health, and TriggerAction and TriggerReset go through the locked SetState, so a
 * locked object takes hits without changing state. Awake captures the audio IDs and starting
 * health and must run before any hit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class CombatInducedAction : BinaryGatedAction, IDamageable
	{
		public enum TriggerSenders
		{
			Human = 1,
			Dragon = 2
		}

		[SerializeField]
		[EnumFlags]
		private TriggerSenders m_triggerSenders = (TriggerSenders)3;

		[SerializeField]
		protected float m_health;

		[SerializeField]
		private bool m_canBeDamaged = true;

		[SerializeField]
		private string m_audioHumanInteract;

		[SerializeField]
		private string m_audioDragonInteract;

		[SerializeField]
		protected float m_resetDelay = -1f;

		protected GenericTimer m_resetTimer;

		private float m_initialHealth;

		private int m_audioHumanInteractID;

		protected int m_audioDragonInteractID;

		public virtual float Health
		{
			get
			{
				return m_health;
			}
			protected set
			{
				m_health = value;
			}
		}

		public virtual float InitialHealth
		{
			get
			{
				return m_initialHealth;
			}
		}

		public virtual bool ConsumeSender(DamageInfo damageInfo)
		{
			return true;
		}

		/// <summary>
		/// Every hit removes at least 1, so a hit of 0.4 removes 1. Health is floored at 0. Each
		/// later hit at 0 calls TriggerAction again, which changes nothing while the object is
		/// already Triggered.
		/// </summary>
		public virtual void Hurt(float damage, DamageInfo damageInfo)
		{
			m_health -= Mathf.Clamp(damage, 1f, float.MaxValue);
			if (m_health <= 0f)
			{
				m_health = 0f;
				TriggerAction();
			}
		}

		public virtual void OnHit(Transform sender, int amount, DamageInfo damageInfo)
		{
			if (!m_canBeDamaged || DragonGlobalAccessor.DragonGame == null || damageInfo == null || damageInfo.ownerOfAttack == null)
			{
				return;
			}
			if (DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(damageInfo.ownerOfAttack.gameObject))
			{
				// The sender type comes from the character currently being played, not from the
				// attacker object. The hit counts only if that flag is set in m_triggerSenders.
				TriggerSenders triggerSenders = ((DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType == ExplorationCharacterType.Dragon) ? TriggerSenders.Dragon : TriggerSenders.Human);
				if ((m_triggerSenders & triggerSenders) == triggerSenders)
				{
					PlayAudio((triggerSenders == TriggerSenders.Dragon) ? m_audioDragonInteractID : m_audioHumanInteractID);
					Hurt(amount, damageInfo);
				}
			}
		}

		public virtual bool CanRumble()
		{
			return true;
		}

		public int GetHealth()
		{
			return 0;
		}

		protected override void Awake()
		{
			base.Awake();
			m_audioHumanInteractID = Fabric.EventManager.GetIDFromEventName(m_audioHumanInteract);
			m_audioDragonInteractID = Fabric.EventManager.GetIDFromEventName(m_audioDragonInteract);
			// Snapshot that OnUntriggered uses to refill health on reset.
			m_initialHealth = m_health;
			m_resetTimer = new GenericTimer();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (Singleton<TimerExecutor>.HasInstance)
			{
				m_resetTimer.Stop();
			}
		}

		protected virtual void TriggerAction()
		{
			SetState(BinaryState.Triggered);
		}

		protected virtual void TriggerReset()
		{
			SetState(BinaryState.Untriggered);
		}

		protected override void OnTriggered()
		{
			Singleton<EventManager>.Instance.CallTimedTriggers(m_onTriggeredEvents, base.gameObject, null);
			// A delay of zero or less leaves the object triggered until something else resets it.
			if (m_resetDelay > 0f)
			{
				m_resetTimer.Start(m_resetDelay, new System.Action(TriggerReset), new object[0]);
			}
		}

		protected override void OnTriggeredSilently()
		{
			base.OnTriggeredSilently();
			SetStateInternal(BinaryState.Triggered, true);
		}

		protected override void OnUntriggered()
		{
			m_health = m_initialHealth;
		}

		protected void PlayAudio(int id)
		{
			Fabric.EventManager.Instance.PostEvent(id, Fabric.EventAction.PlaySound, null, base.gameObject);
		}

		protected void StopAudio(int id)
		{
			Fabric.EventManager.Instance.PostEvent(id, Fabric.EventAction.StopSound, null, base.gameObject);
		}
	}
}
