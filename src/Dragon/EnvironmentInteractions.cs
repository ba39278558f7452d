/*
 * Each frame, decides what a player character can act on: reviving a knocked-out companion, using
 * a nearby interactable, or starting a held quick-heal. Update clears the target and checks for a
 * companion to revive first. It looks for other interactables only when no companion was found, so
 * revive takes priority. The chosen target then responds to its own button and drives the UI
 * icons. Destructible-layer objects hit while dodging are hurt at once; otherwise they are
 * remembered until contact ends, so DestroyCollidingDestructibles can hurt them later.
 */
using Sellaren;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class EnvironmentInteractions : MonoBehaviour
	{
		/// <summary>
		/// Action id registered for the quick-heal button hold, and checked again when the hold
		/// completes.
		/// </summary>
		private const int QuickHealActionId = 54;

		#region Inspector fields

		[SerializeField] private LayerMask m_interactionLayerMask;

		[SerializeField][RumbleProfileID] string m_rumbleProfileRollThroughDestructibleID = null;

		RumbleProfile m_rumbleProfileRollThroughDestructible = null;

		[Header("Interactions")]
		[SerializeField] private bool m_canInteract = false;

		[SerializeField] private PlayerInventoryAsset m_inventory;

		[Header("Revive")]
		[SerializeField] private float m_reviveDistance = 2;

		[SerializeField] private float m_interactionDistanceFromPlayer = 1.0f;
		[SerializeField] private float m_detectionRadius = 0.5f;
		[SerializeField] [Range(0, 180)] private float m_angleToInteract = 45;

		#endregion Inspector Fields

		#region Private Fields

		/// <summary>
		/// Fixed buffer for the non-allocating overlap query; at most 20 colliders are returned per
		/// check, and any beyond that are dropped.
		/// </summary>
		private Collider[] m_colliderCache = new Collider[20];

		private Player m_player;
		private CharacterStatus m_status;

		/// <summary>
		/// Destructibles touched while not dodging; collision enter adds them, and exit or
		/// DestroyCollidingDestructibles removes them.
		/// </summary>
		private List<DragonDestructible> m_currentlyCollidingWith = new List<DragonDestructible>();

		private DragonInputManager m_inputManager;

		private int m_destructibleLayer;

		private Player m_companion;

		/// <summary>
		/// Squared once in Awake so that checks can compare sqrMagnitude without a square root; for
		/// example, 2 becomes 4. Changing m_reviveDistance after Awake has no effect.
		/// </summary>
		private float m_reviveDistanceSqr;

		private IInteractable m_targetInteractable;
		private Transform m_targetTransform;

		#endregion Private Fields

		#region Cache

		private void Awake()
		{
			m_player = GetComponent<Player>();
			m_status = GetComponent<CharacterStatus>();
			m_inputManager = DragonGlobalAccessor.DragonInputManager;
			m_destructibleLayer = LayerMask.NameToLayer("Destructible");
			m_reviveDistanceSqr = m_reviveDistance * m_reviveDistance;
		}

		private void Start()
		{
			// The companion is the exploration player of the other type: a HUNTER gets the WITCH,
			// and any other type gets the HUNTER.
			m_companion = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(m_player.CharacterType == ExplorationCharacterType.HUNTER ? ExplorationCharacterType.WITCH : ExplorationCharacterType.HUNTER);

			// The profile is looked up only when an id is set; a lookup that fails leaves it null,
			// and OnCollisionEnter checks for that.
			if(!string.IsNullOrEmpty(m_rumbleProfileRollThroughDestructibleID))
			{
				m_rumbleProfileRollThroughDestructible = RumbleLibrary.GetProfileFromIdentifier(m_rumbleProfileRollThroughDestructibleID);
			}
		}
		#endregion Cache

		#region Update

		private void Update()
		{
			// Targets are rebuilt from scratch every frame, so a target that leaves range stops
			// being used straight away.
			m_targetTransform = null;
			m_targetInteractable = null;

			CheckForRevive();

			// Skipped when CheckForRevive has already chosen the companion, which gives revive
			// priority.
			if (m_canInteract && m_player.CanInteract && m_targetInteractable == null)
			{
				CheckForInteractables();
			}

			if (m_targetInteractable != null)
			{
				// Reference comparison: the companion Player is itself the IInteractable, and
				// reviving listens to its own button.
				if (m_targetInteractable == m_companion)
				{
					if (m_inputManager.reviveWasPressed)
					{
						m_targetInteractable.OnInteract(m_player.CharacterType);
					}
				}
				else
				{
					if (m_inputManager.interactWasPressed)
					{
						m_targetInteractable.OnInteract(m_player.CharacterType);
					}
				}
			}
			else
			{
				// Quick heal is offered only when nothing can be interacted with, and only when
				// some player is damaged and the hold registration succeeds; the completion and
				// cancel callbacks are then registered for that hold.
				if (m_inputManager.quickHealWasPressed)
				{
					if (DragonGlobalAccessor.DragonGame.IsAnyPlayerDamaged() && m_inputManager.RegisterForButtonHold(QuickHealActionId))
					{
						m_inputManager.RegisterForDelegates(OnQuickHealHoldComplete, OnQuickHealHoldCancel);
					}
				}
			}

			if (m_targetTransform != null)
			{
				ShowInteractionIcon(m_targetTransform, m_targetInteractable == m_companion);
			}
			else
			{
				HideInteractionIcons();
			}
		}

		private void OnQuickHealHoldCancel(int actionID)
		{
			m_inputManager.UnregisterForDelegates(OnQuickHealHoldComplete, OnQuickHealHoldCancel);
		}

		private void OnQuickHealHoldComplete(int actionID)
		{
			// Completions of other held actions are ignored.
			if (actionID == QuickHealActionId)
			{
				m_inventory.QuickUseHealth();

				// Both callbacks are removed together so that they do not fire for later holds.
				m_inputManager.UnregisterForDelegates(OnQuickHealHoldComplete, OnQuickHealHoldCancel);
			}
		}

		private void CheckForRevive()
		{
			// A knocked-out player cannot revive, and a companion who is trapped or not knocked
			// out cannot be revived.
			if (m_player.IsKnockedOut) return;

			if (!m_companion.IsKnockedOut || m_companion.IsTrapped)
			{
				return;
			}

			float sqrDist = (m_companion.transform.position - transform.position).sqrMagnitude;

			if (sqrDist <= m_reviveDistanceSqr)
			{
				m_targetTransform = m_companion.transform;
				m_targetInteractable = m_companion;
			}
		}

		private void CheckForInteractables()
		{
			// The probe sphere sits m_interactionDistanceFromPlayer in front of the pivot and 0.5
			// above it, so with a distance of 1 it is 1 unit ahead; the gizmo draws the same
			// sphere.
			Vector3 position = transform.position + transform.forward * m_interactionDistanceFromPlayer;
			position.y += 0.5f;

			int colliderCount = Physics.OverlapSphereNonAlloc(position, m_detectionRadius, m_colliderCache, m_interactionLayerMask);

			IInteractable interactable;
			Transform colliderTransform;

			for (int i = 0; i < colliderCount; i++)
			{
				interactable = m_colliderCache[i].GetComponent<IInteractable>();

				// The first collider in query order that accepts this character type and lies
				// within the angle wins, and the rest are ignored.
				if (interactable != null && interactable.CanInteractWith(m_player.CharacterType))
				{
					colliderTransform = m_colliderCache[i].transform;

					// Vector3.Angle returns degrees between 0 and 180; with the default of 45, a
					// direction 60 degrees away from the facing is rejected.
					if (Vector3.Angle(transform.forward, interactable.GetInteractionDirection(transform)) <= m_angleToInteract)
					{
						m_targetTransform = colliderTransform;
						m_targetInteractable = interactable;
						break;
					}
				}
			}
		}

		private void ShowInteractionIcon(Transform target, bool showReviveIcon)
		{
			if (DragonGlobalAccessor.DragonGameUIManager != null)
			{
				// Only one icon is shown at a time: showing one hides the other.
				if (showReviveIcon)
				{
					DragonGlobalAccessor.DragonGameUIManager.ShowReviveIcon(target);
					DragonGlobalAccessor.DragonGameUIManager.HideShopIcon();
				}
				else
				{
					DragonGlobalAccessor.DragonGameUIManager.ShowShopIcon(target);
					DragonGlobalAccessor.DragonGameUIManager.HideReviveIcon();
				}
			}
		}

		private void HideInteractionIcons()
		{
			if (DragonGlobalAccessor.DragonGameUIManager != null)
			{
				DragonGlobalAccessor.DragonGameUIManager.HideShopIcon();
				DragonGlobalAccessor.DragonGameUIManager.HideReviveIcon();
			}
		}
		#endregion Update

		/// <summary>
		/// Hurts each destructible still in contact with 100 and a null source, skipping null
		/// entries, and then clears the whole list.
		/// </summary>
		public void DestroyCollidingDestructibles()
		{
			int collidingCount = m_currentlyCollidingWith.Count;

			for (int i = 0; i < collidingCount; i++)
			{
				if (m_currentlyCollidingWith[i] != null)
				{
					m_currentlyCollidingWith[i].Hurt(100, null);
				}
			}

			m_currentlyCollidingWith.Clear();
		}

		#region OnCollision
		private void OnControllerColliderHit(ControllerColliderHit hit)
		{
			// Character-controller hits break destructibles only while dodging; unlike
			// OnCollisionEnter, they trigger no rumble and are not remembered.
			if (m_status.movementState != MovementState.Dodge)
				return;

			if (hit.gameObject.layer == m_destructibleLayer)
			{
				DragonDestructible destructible = hit.gameObject.gameObject.GetComponent<DragonDestructible>();

				if (destructible != null)
				{
					destructible.Hurt(100, null);
				}
			}
		}

		private void OnCollisionEnter(Collision other)
		{
			if (other.gameObject.layer == m_destructibleLayer)
			{
				DragonDestructible destructible = other.gameObject.GetComponent<DragonDestructible>();

				if (destructible != null)
				{
					if (m_status.movementState == MovementState.Dodge)
					{
						destructible.Hurt(100, null);

						if (m_rumbleProfileRollThroughDestructible != null && DragonGlobalAccessor.DragonInputManager != null)
						{
							DragonGlobalAccessor.DragonInputManager.StartRumbleWithProfile(m_rumbleProfileRollThroughDestructible);
						}
					}
					else
					{
						// Contact outside a dodge is remembered; a destructible that enters twice
						// is added twice, and each exit removes one entry.
						m_currentlyCollidingWith.Add(destructible);
					}
				}
			}
		}

		private void OnCollisionExit(Collision other)
		{
			if (other.gameObject.layer == m_destructibleLayer)
			{
				DragonDestructible destructible = other.gameObject.GetComponent<DragonDestructible>();

				if (destructible != null)
				{
					m_currentlyCollidingWith.Remove(destructible);
				}
			}
		}
		#endregion OnCollision

		#region Gizmos

		private void OnDrawGizmosSelected()
		{
			if (m_canInteract)
			{
				Gizmos.color = Color.red;
				Vector3 position = transform.position + transform.forward * m_interactionDistanceFromPlayer;
				position.y += 0.5f;
				Gizmos.DrawWireSphere(position, m_detectionRadius);

				// Two blue lines, 2 units long, mark plus and minus m_angleToInteract around the
				// facing, which is the cone CheckForInteractables accepts.
				Vector3 viewAngle = Quaternion.Euler(0, m_angleToInteract, 0) * transform.forward;
				Vector3 viewAngle2 = Quaternion.Euler(0, -m_angleToInteract, 0) * transform.forward;

				Gizmos.color = Color.blue;
				position = transform.position;
				position.y += 0.5f;
				Gizmos.DrawLine(position, position + viewAngle * 2);
				Gizmos.DrawLine(position, position + viewAngle2 * 2);
			}
		}

		#endregion Gizmos
	}
}
