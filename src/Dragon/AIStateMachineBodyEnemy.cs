/*
 * Drives a navmesh enemy: the AI state machine calls its many small methods, which forward each
 * decision to the movement, patrol, sight, combat, animator and status components wired in the
 * inspector. Each frame, Update copies the animator's AI state into Current, and most state
 * changes are refused while that state is KnockedOut, Airstrike or Dialog. Pooling calls
 * OnBeforeSpawn, then OnSpawn, which restores health and starts the StartUp coroutine; OnDespawn
 * and Despawn clear targets, drop loot and tell the spawner the body can respawn. Targeting keeps
 * EnemyTarget, the last attacker and the list of bodies targeting this one in step with the sight
 * system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Timeline;


namespace Sellaren.Dragon
{

	[RequireComponent(typeof(NavMeshAgent))]
	[RequireComponent(typeof(Collider))]
	[RequireComponent(typeof(CharacterAnimatorController))]
	[RequireComponent(typeof(CombatHandler))]
	public class AIStateMachineBodyEnemy : AIStateMachineBody, ISpawnable
	{
		//movement
		[SerializeField] protected AIMovement m_movementSystem;

		[SerializeField] protected AIPatrolBaseClass m_patrolSystem;

		[SerializeField] protected CharacterAnimatorController m_characterAnimatorController;

		//combat 
		[SerializeField] protected CombatHandler m_combatHandler;

		//sight
		[SerializeField] protected BaseAISight m_sightSystem;

		//status
		[SerializeField] protected CharacterStatus m_characterStatus;

		//physics
		[SerializeField] protected Collider m_BodyCollider;
		
		/// <summary>
		/// Both GameObject arrays are driven by index: m_specialVFXs is switched by
		/// EnableSpecialVFX, and a GameObject array is the only kind used here.
		/// </summary>
		[SerializeField] protected bool m_ShouldHaveEnemyHealthBar = true;

		/// <summary>
		/// Profile given by the spawner in OnSpawn; it can be null. StartUp reads it to choose
		/// between dialogue and patrol.
		/// </summary>
		protected SpawnProfileEntry m_spawnProfileEntry;

		/// <summary>
		/// When true, FreezeCharacter keeps the rigidbody frozen whatever state it is asked for, so
		/// the body never moves physically.
		/// </summary>
		[SerializeField]
		private bool m_stationary;
		//Visual FX
		[SerializeField] protected GameObject[] m_specialVFXs;

		[Header("Pool Type")]
		[SerializeField] private AIPool.SpawnableType m_spawnType;
		[Header("Loot")]
		[SerializeField] private LootSystem.AILootLibrary m_lootLibrary;

		[Header("Audio")]
		[SerializeField] private PostFabricEvent m_loopingMovementSound;

		//Callbacks
		private AISpawner.OnCanRespawnHandler OnCanRespawn;
		public AIPool.SpawnableType GetAIType { get { return m_spawnType; } }

		/// <summary>
		/// Waits timeDelay seconds, then clears exhaustion in both the combat handler and the
		/// animator. Unity stops the coroutine if the GameObject is deactivated first, and then
		/// nothing is reset.
		/// </summary>
		private IEnumerator ExhaustDelaycounter(float timeDelay)
		{

			yield return new WaitForSeconds(timeDelay);
			m_combatHandler.ResetExhaustLevel();
			m_characterAnimatorController.SetExhausted(false);

		}

		private DialogueParticipant m_dialogueParticipant;

		/// <summary>
		/// When set, Despawn uses m_overrideLibrary instead of the serialized loot library. Both
		/// are reset on every despawn.
		/// </summary>
		private bool m_overrideLootLibrary;
		private LootSystem.AILootLibrary m_overrideLibrary;

		event AISpawner.OnCanRespawnHandler ISpawnable.OnCanRespawn
		{
			add
			{
				this.OnCanRespawn += value;
			}
			remove
			{
				this.OnCanRespawn -= value;
			}
		}


		public override bool IsVisible
		{
			get { return base.IsVisible; }
			// Hiding makes every body that targets this one pick its closest enemy again. Showing
			// tells each enemy this body can see that it has been spotted. The collider and the
			// combat flag follow the value, so a hidden body has no collider to be hit through.
			set
			{
				base.IsVisible = value;
				m_characterAnimatorController.SetIsVisable(value);

				AIStateMachineBody[] enemies;
				if (!value)
				{
					// The list is copied first because ChangeTargetToClosest on an attacker can
					// lead it to drop this body, and that may change m_TargetedBy during the loop.
					enemies = m_TargetedBy.ToArray();
					for (int i = 0; i < enemies.Length; i++)
					{
						enemies[i].ChangeTargetToClosest();
					}
				}
				else
				{
					enemies = m_sightSystem.GetVisableEnemies();
					for (int i = 0; i < enemies.Length; i++)
					{
						enemies[i].Spotted(this.gameObject);
					}
				}
				if (m_BodyCollider != null)
				{
					m_BodyCollider.enabled = value;
				}
				else
				{
					Debug.LogError("No collider is attached  " + name);
				}
				m_combatHandler.SetVisableFlag(value);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_combatHandler != null)
			{

				// Both light and heavy hits record the attacker. ChangeTargetToLastAttackedFrom
				// can then turn on it.
				m_combatHandler.OnLightHitTaken += SetLastAttackedUs;
				m_combatHandler.OnHeavyHitTaken += SetLastAttackedUs;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (m_combatHandler != null)
			{
				m_combatHandler.OnLightHitTaken -= SetLastAttackedUs;
				m_combatHandler.OnHeavyHitTaken -= SetLastAttackedUs;
			}
		}
		public virtual void AlertSight()
		{
			m_sightSystem.Alert();
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			// Runs StartUp on every enable, so a pooled body picks patrol or dialogue again each
			// time it comes back.
			StartCoroutine(StartUp());
			m_alive = true;
		}


		//update
		private void Update()
		{
			// Current mirrors the animator every frame. Any value a method writes into Current
			// only holds until the next Update, but it still steers the guards of calls made later
			// in the same frame.
			Current = m_characterAnimatorController.GetCurrentAIState();
		}

		protected override void SetupAnimator()
		{
			base.SetupAnimator();
			// Passes the movement system to every animator behaviour that needs one; behaviours
			// without UsesAIMovement are skipped.
			for (int i = 0; i < m_behaviours.Length; i++)
			{
				UsesAIMovement pS = m_behaviours[i] as UsesAIMovement;
				if (pS != null) pS.SetAiMovement(m_movementSystem);
			}
		}
		//setup

		protected virtual IEnumerator StartUp()
		{
			// Waits one frame, then keeps waiting until the movement system reports it is set up.
			// Only then does it reset the patrol origin and issue the first Patrol or Dialog
			// order.
			yield return null;
			while (!m_movementSystem.ISSetup())
			{
				yield return null;
			}
			if (m_patrolSystem != null)
			{
				m_patrolSystem.ResetStartPosition();
			}

			if (m_spawnProfileEntry != null && m_spawnProfileEntry.IsdialogueSpawned)
			{
				Dialog();
			}
			else
			{
				Patrol();
			}
		}
		/// <summary>
		/// The attacker is stored only if it is an AI body whose tag the sight system does not
		/// ignore. The attack timer is reset even when Enemy is null.
		/// </summary>
		private void SetLastAttackedUs(Transform Enemy)
		{
			if (Enemy != null)
			{
				AIStateMachineBody enemy = Enemy.GetComponent<AIStateMachineBody>();
				if (enemy != null)
					if (!m_sightSystem.ShouldIgnore(enemy.tag))
					{
						EnemyLastAttackedIt = enemy;
					}
			}
			m_timeSinceLastAttack = 0;
		}

		public override bool SetEnemyTarget(AIStateMachineBody enemy)
		{
			// A target is accepted only if this body is not knocked out by either the animator
			// state or the combat handler, and the enemy is non-null, conscious, visible and
			// active. On success the enemy is added to sight if it is missing, and combat begins
			// at once.
			if (Current != AIState.KnockedOut && enemy != null && !enemy.IsKnockedOut() && enemy.IsVisible && enemy.gameObject.activeSelf && !m_combatHandler.IsKnockedOut())
			{
				if (m_sightSystem.canSeeEnemy(enemy) == false)
				{
					m_sightSystem.AddVisableEnemy(enemy);
				}
				EnemyTarget = enemy;
				Combat(false);
				return true;
			}

			return false;
		}

		public override bool RemoveVisableEnemy(AIStateMachineBody enemy)
		{
			m_sightSystem.RemoveVisableEnemy(enemy);
			return true;
		}
		public override bool AddTargetedBy(AIStateMachineBody enemy)
		{
			m_TargetedBy.Add(enemy);
			return true;
		}
		public override bool RemoveTargetedBy(AIStateMachineBody enemy)
		{
			m_TargetedBy.Remove(enemy);
			return true;
		}
		public override bool RemoveEnemyTarget()
		{
			EnemyTarget = null;
			Patrol();
			return true;
		}

		//Logic
		public override bool ChangeTargetToLastAttackedFrom()
		{
			// Only a body of exactly the boss dragon type is refused, not its subclasses. The
			// stored attacker is cleared only after it has been taken as the target.
			if (EnemyLastAttackedIt != null && EnemyLastAttackedIt.GetType() != typeof(AIStateMachineBodyBossDragon))
			{
				if (SetEnemyTarget(EnemyLastAttackedIt))
				{
					EnemyLastAttackedIt = null;
					return true;
				}

			}
			return false;
		}
		public override bool ChangeTargetToClosest()
		{
			AIStateMachineBody enemy = m_sightSystem.GetClosestEnemy();
			if (SetEnemyTarget(enemy))
			{

				return true;
			}
			// When no closest enemy can be targeted, RemoveEnemyTarget clears the target and sends
			// the body back on patrol.
			RemoveEnemyTarget();


			return false;
		}

		/// <summary>
		/// Tries each visible enemy through SetEnemyTarget, which starts combat with each one
		/// accepted. It keeps the accepted ones and counts the live spawnables that have any target
		/// at all. The old target is restored first and kept if not too many others already attack
		/// it. Otherwise the accepted enemies are tried in order and the first one that is not
		/// crowded is kept. Without an old target, or with no accepted enemy, it returns false and
		/// leaves whichever enemy was accepted last as the target.
		/// </summary>
		public override bool ChangeTargetToLeastTargeted()
		{
			float ratio = 0;
			AIStateMachineBody oldTarget = this.EnemyTarget;
			List<AIStateMachineBody> LiveSpawnables = AISpawner.GetLiveSpawnables();
			List<AIStateMachineBody> validEnemies = new List<AIStateMachineBody>();

			AIStateMachineBody[] visableEnemies = m_sightSystem.GetVisableEnemies();

			List<AIStateMachineBody> enemies = new List<AIStateMachineBody>();
			for (int i = 0; i < visableEnemies.Length; i++)
			{
				if (SetEnemyTarget(visableEnemies[i]))
				{
					enemies.Add(visableEnemies[i]);
				}
			}

			for (int i = 0; i < LiveSpawnables.Count; i++)
			{
				if (LiveSpawnables[i].GetEnemyTarget() != null)
				{
					validEnemies.Add(LiveSpawnables[i]);
				}
			}
			if (oldTarget != null && enemies.Count > 0)
			{
				SetEnemyTarget(oldTarget);
				// Both counts are ints, so this is whole-number division. For example, 5 bodies
				// with targets and 2 accepted enemies give 2.
				ratio = validEnemies.Count / enemies.Count;
				// An inactive companion adds 1 to the ratio. The crowding test on the next lines
				// reads the division itself rather than this ratio.
				if (oldTarget.GetType() == typeof(AIStateMachineBodyCompanion) && !((AIStateMachineBodyCompanion)oldTarget).Active)
				{
					ratio += 1f;
				}
				if (!TargetIsBeingTargettedByMoreOrEqual((int)(validEnemies.Count / enemies.Count)))
				{

					return true;
				}
				for (int i = 0; i < enemies.Count; i++)
				{



					SetEnemyTarget(enemies[i]);
					ratio = validEnemies.Count / enemies.Count;
					if (oldTarget.GetType() == typeof(AIStateMachineBodyCompanion) && !((AIStateMachineBodyCompanion)oldTarget).Active)
					{
						ratio += 1f;
					}
					// The loop uses the adjusted ratio, truncated back to an int. With the
					// inactive-companion bonus, 2 becomes 3.
					if (!TargetIsBeingTargettedByMoreOrEqual((int)ratio))
					{

						return true;
					}
				}
			}
			return false;
		}

		public override bool TargetIsBeingTargettedByMoreOrEqual(int amount)
		{
			List<AIStateMachineBody> LiveSpawnables = AISpawner.GetLiveSpawnables();
			// Starts at -1 so that this body, when it is among the live spawnables sharing the
			// target, is not counted. A target with a sight priority tag counts one fewer, which
			// makes it look less crowded. For example, 4 bodies on the same non-priority enemy
			// give 3, and 3 >= 2 returns true.
			int CounterAmount = -1;
			for (int i = 0; i < LiveSpawnables.Count; i++)
			{
				if (LiveSpawnables[i].GetEnemyTarget() == this.EnemyTarget)
				{
					CounterAmount++;
				}
			}

			for (int j = 0; j < m_sightSystem.PriorityTags.Length; j++)
			{
				if (m_sightSystem.PriorityTags[j] == this.EnemyTarget.tag)
				{
					CounterAmount--;
					break;
				}

			}


			return CounterAmount >= amount;
		}


		public override bool TargetIsBlocking()
		{
			if (this.EnemyTarget != null)
			{
				return this.EnemyTarget.IsBlocking();
			}

			return false;
		}
		public override bool IsBlocking()
		{
			return m_combatHandler.IsBlocking;
		}

		public override bool HasReachedGoal()
		{
			return m_movementSystem.HasReachedGoal();
		}

		public override bool HasChargeDistanceToEnemy()
		{
			return m_movementSystem.InChargeDistance();
		}
		public override bool InsideEngagementDistance()
		{
			return m_patrolSystem.InsideEngagementArea();
		}

		public override bool HasTargetEnemyCloserThanDistance(float distance)
		{

			if (EnemyTarget != null)
			{
				return distance > Vector3.Distance(transform.position, EnemyTarget.transform.position);
			}

			return false;

		}

		public override float TargetEnemyDistance()
		{

			if (EnemyTarget != null)
			{

				float distance = Vector3.Distance(transform.position, EnemyTarget.transform.position);
				return distance;
			}
			else
			{
				// -1 marks "no target", since a real distance is never negative.
				return -1;
			}

		}

		public override bool IsCurrentEnemyInCloseAttackRange()
		{

			if (EnemyTarget != null)
			{
				return m_movementSystem.CloseAttackDistance > Vector3.Distance(transform.position, EnemyTarget.transform.position);
			}

			return false;

		}

		public override bool HasValidEnemyTarget()
		{
			if (EnemyTarget != null)
			{
				if (!EnemyTarget.IsKnockedOut() && EnemyTarget.gameObject.activeSelf)
				{
					return true;
				}
			}
			return false;
		}
		public override bool ChangeToValidEnemyTarget()
		{
			return ChangeTargetToLeastTargeted();
		}

		public override bool IsAimingAtTarget()
		{
			return m_sightSystem.IsAimingAtTarget();
		}

		public override bool HasLOSToEnemy()
		{
			if (EnemyTarget != null)
			{
				// Line of sight is tested only out to the patrol system's engagement distance.
				return m_sightSystem.LOsOfTarget(EnemyTarget.transform, m_patrolSystem.GetEngagementDistance());
			}
			return false;
		}

		public override bool Spotted(GameObject other)
		{
			Debug.Log(name + " has been spotted by " + other.name);
			return true;
		}

		public override bool ComboAttack(int comboLevel)
		{


			// A missing or knocked-out target is replaced before the combo starts. The combo still
			// starts if no replacement is found.
			if (EnemyTarget == null || EnemyTarget.IsKnockedOut())
			{
				ChangeTargetToLeastTargeted();
			}
			m_combatHandler.StartedNewComboMove(comboLevel);
			m_combatHandler.ComboAttack(comboLevel);
			m_combatHandler.SetAttackType(CombatHandler.AttackType.Combo);
			m_combatHandler.BeginAttacking();
			return true;
		}

		public override bool ChargeAttack()
		{

			if (EnemyTarget == null || EnemyTarget.IsKnockedOut())
			{
				ChangeTargetToLeastTargeted();
			}
			m_characterAnimatorController.BeginChargeAttack(false);
			m_characterAnimatorController.Attack();

			m_combatHandler.BeginAttacking();
			return true;
		}

		public override bool AttackCharged()
		{
			m_combatHandler.SetChargeAttackState(CombatHandler.ChargeState.Charged);
			m_combatHandler.SetAttackType(CombatHandler.AttackType.Charged);
			return true;
		}

		public override bool StartRushAttack()
		{
			if (EnemyTarget != null && Current != AIState.KnockedOut)
			{
				if (EnemyTarget.IsKnockedOut())
				{
					ChangeTargetToLeastTargeted();
				}
				m_combatHandler.StartedNewComboMove(1);
				m_combatHandler.ComboAttack(1);
				m_characterAnimatorController.Attack();
				// The rush is aimed at where the target stands at this moment. RushAttack then
				// keeps it going, and EndRushAttack stops it.
				m_movementSystem.startRush(EnemyTarget.transform.position);
				m_combatHandler.SetAttackType(CombatHandler.AttackType.Rush);
				m_combatHandler.BeginAttacking();
				return true;
			}
			return false;
		}

		public override bool RushAttack()
		{
			if (EnemyTarget != null && Current != AIState.KnockedOut)
			{
				m_movementSystem.Rush();
				return true;
			}
			return false;
		}
		public override bool EndRushAttack()
		{
			m_movementSystem.EndRush();
			return true;
		}

		public override bool Attack()
		{

			// Starts the attack animation and opens the combat handler's attack window. EndAttack
			// closes the window and clears the hit trigger.
			m_characterAnimatorController.Attack();
			m_combatHandler.BeginAttacking();
			return true;
		}

		public override bool EndAttack()
		{

			m_combatHandler.EndAttacking();
			ResetHit();
			return true;
		}

		public override bool SetCombatPattern(int pattern)
		{
			m_characterAnimatorController.SetCombatPattern(pattern);
			return true;
		}

		public override int GetCombatPattern()
		{
			return m_characterAnimatorController.GetCombatPattern();
		}

		public override void ResetHit()
		{
			m_characterAnimatorController.ResetTriggerHit();
		}

		public override bool StartBlocking()
		{
			m_combatHandler.BeginBlocking();
			m_characterAnimatorController.Block();
			return true;
		}

		public override bool EndBlocking()
		{
			m_combatHandler.EndBlocking();
			m_characterAnimatorController.StopBlocking();
			return true;
		}

		public override bool CanBlock()
		{
			return m_characterAnimatorController.CanBlock();
		}

		public override bool StartDodge(int direction)
		{
			m_characterAnimatorController.Dodge(direction);
			return true;
		}

		public override bool Dodge(int direction)
		{
			// Only the movement part of the dodge is refused while knocked out. StartDodge has
			// already started the animation with no such check.
			if (Current != AIState.KnockedOut)
			{
				m_movementSystem.Dodge(direction);
				return true;
			}
			return false;
		}

		public override bool EndDodge()
		{
			m_characterAnimatorController.EndDodge();

			m_movementSystem.EndDodge();
			return true;
		}

		public override bool Patrol()
		{
			// Patrol takes the next patrol point, clears any attack animation and turns sight back
			// on. It is refused while knocked out, in an airstrike or in dialogue.
			if (Current != AIState.KnockedOut && Current != AIState.Airstrike && Current != AIState.Dialog)
			{
				m_movementSystem.Patrol(m_patrolSystem.GetNextPatrolPoint());

				m_characterAnimatorController.SetAIState(AIState.Patrol);
				m_characterAnimatorController.EndAttack();
				m_sightSystem.enabled = true;
				return true;

			}
			return false;
		}

		public override bool Flee()
		{
			if (Current != AIState.KnockedOut && Current != AIState.Airstrike)
			{
				m_characterAnimatorController.EndAttack();
				m_characterAnimatorController.SetAIState(AIState.Flee);
				m_movementSystem.Flee(transform.position);
				m_sightSystem.enabled = true;
				return true;
			}
			return false;
		}

		public override bool Combat(bool brodcast = false)
		{
			if (Current != AIState.KnockedOut && Current != AIState.Airstrike && Current != AIState.KnockedOut && Current != AIState.Dialog)
			{
				m_sightSystem.enabled = true;

				if (EnemyTarget != null)
				{
					// The target's NavMeshAgent supplies the agent type the movement system paths
					// against, so targets are expected to carry one.
					m_movementSystem.Combat(EnemyTarget.transform, EnemyTarget.GetComponent<NavMeshAgent>().agentTypeID);
					m_characterAnimatorController.SetAIState(AIState.Combat);
					return true;
				}
				else if (m_sightSystem.GetVisableEnemies().Length != 0)
				{

					// With no target but with enemies in sight, the closest one is taken first.
					// That call enters Combat again through SetEnemyTarget, and by then the target
					// is already set.
					if (ChangeTargetToClosest())
					{
						m_movementSystem.Combat(EnemyTarget.transform, EnemyTarget.GetComponent<NavMeshAgent>().agentTypeID);
						m_characterAnimatorController.SetAIState(AIState.Combat);
						return true;
					}
					return false;

				}
				return false;

			}
			return false;
		}

		public override bool Idle()
		{
			if (Current != AIState.KnockedOut && Current != AIState.Airstrike && Current != AIState.Dialog)
			{
				m_sightSystem.enabled = true;
				// Current is set here so that calls later in the same frame see Idle before Update
				// reads the animator again.
				Current = AIState.Idle;
				m_characterAnimatorController.SetAIState(AIState.Idle);
				m_movementSystem.Idle();

				m_characterAnimatorController.EndAttack();
				return true;

			}
			return false;
		}

		public override bool RegionTraversal()
		{
			// Sight and all target memory are cleared whatever the state. The animator state
			// changes only when the body is not knocked out, in an airstrike or sitting down after
			// a fall.
			m_sightSystem.enabled = false;
			m_sightSystem.ClearEnemies();
			if (Current != AIState.KnockedOut && Current != AIState.Airstrike && Current != AIState.SitDownAfterFalling)
			{

				m_characterAnimatorController.SetAIState(AIState.RegionTraversal);
			}
			EnemyTarget = null;
			EnemyLastAttackedIt = null;

			return true;
		}

		public override bool Dialog()
		{
			Current = AIState.Dialog;
			m_sightSystem.enabled = false;
			m_characterAnimatorController.SetAIState(AIState.Dialog);
			m_movementSystem.Dialog();

			return true;
		}

		public override bool ExitDialog()
		{
			m_movementSystem.DialogFinished();
			// Current is set to Patrol before Patrol is called, because Patrol refuses to run
			// while Current is still Dialog.
			Current = AIState.Patrol;
			return Patrol();
		}

		public override bool Knockout()
		{
			m_characterAnimatorController.TriggerKOAnimation();
			m_characterAnimatorController.SetAIState(AIState.KnockedOut);

			Current = AIState.KnockedOut;
			// Freezing happens after the KO animation and state are set. A stationary body stays
			// frozen either way.
			FreezeCharacter(true);
			return true;
		}

		public override bool Airstrike()
		{
			if (this.Current == AIState.KnockedOut)
			{
				return false;
			}
			Current = AIState.Airstrike;
			m_movementSystem.Airstrike();
			return true;
		}

		public override bool EndAirstrike()
		{
			if (this.Current == AIState.KnockedOut)
			{
				return false;
			}
			m_movementSystem.EndAirstrike();
			return true;
		}

		public override AIState GetCurrentState()
		{
			return m_characterAnimatorController.GetCurrentAIState();
		}

		public override bool Revive()
		{

			// The order matters: the character is unfrozen and healed first, then Current is set
			// to Patrol so the KnockedOut guard in Patrol lets it through, and sight is rebooted
			// last.
			FreezeCharacter(false);
			m_characterAnimatorController.SetAIState(AIState.Idle);
			Current = AIState.Idle;
			m_combatHandler.enabled = true;
			m_combatHandler.FullHeal();
			m_combatHandler.ResetExhaustLevel();
			m_combatHandler.Revive(true, false);
			Current = AIState.Patrol;
			Patrol();
			m_sightSystem.Reboot();
			return true;
		}
		public override bool SetInvisable()
		{
			// Invincibility and visibility change together; the IsVisible setter also retargets
			// attackers and switches the collider.
			m_combatHandler.SetInviniciblityFlag(true);
			IsVisible = false;
			return false;
		}

		public override bool SetVisable()
		{
			m_combatHandler.SetInviniciblityFlag(false);
			IsVisible = true;
			return false;
		}

		public override bool CheckIfExhausted()
		{
			// Copies the combat handler's exhausted state into the animator. The Increase and
			// Decrease methods below do the same after they change the level.
			if (m_combatHandler.IsExhausted())
			{
				m_characterAnimatorController.SetExhausted(true);
				return true;
			}
			m_characterAnimatorController.SetExhausted(false);
			return false;

		}

		public override bool IncreaseExhaustion(int amount)
		{
			m_combatHandler.IncreaseExhaustLevel(amount);

			if (m_combatHandler.IsExhausted())
			{
				m_characterAnimatorController.SetExhausted(true);
				return true;
			}
			m_characterAnimatorController.SetExhausted(false);

			return true;
		}

		public override bool DecreaseExhaustion(int amount)
		{
			m_combatHandler.DecreaseExhaustLevel(amount);
			if (m_combatHandler.IsExhausted())
			{
				m_characterAnimatorController.SetExhausted(true);
				return true;
			}
			m_characterAnimatorController.SetExhausted(false);
			return true;
		}

		public override bool ResetExhaustLevel()
		{
			m_combatHandler.ResetExhaustLevel();
			m_characterAnimatorController.SetExhausted(false);
			return true;
		}
		public override bool ResetExhaustLevelWithDelay(float timeDelay)
		{
			StartCoroutine(ExhaustDelaycounter(timeDelay));
			return true;
		}

		public override int CurrentExhaustLevel()
		{
			return m_combatHandler.CurrentExhaustLevel();
		}

		public override int MaxExhaustLevel()
		{
			return m_combatHandler.MaxExhaustLevel();
		}

		public override bool FreezeCharacter(bool state)
		{
			if (m_stationary)
			{
				m_characterStatus.FreezeRigidbody(true);
			}
			else
			{
				m_characterStatus.FreezeRigidbody(state);
			}
			return true;
		}

		public override bool StartStandStill()
		{
			m_movementSystem.StartStandStill();
			return true;
		}

		public override bool EndStandStill()
		{
			m_movementSystem.EndStandStill();
			return true;
		}

		public override bool AimAtEnemy()
		{
			m_movementSystem.StartRotateTowardTarget();
			return true;
		}

		public override bool EndAimAtEnemy()
		{
			m_movementSystem.EndRotateTowardTarget();
			return true;
		}

		public override bool CombatMoveToTarget()
		{
			if (Current != AIState.KnockedOut && Current != AIState.Airstrike && EnemyTarget != null)
			{
				m_movementSystem.Combat(EnemyTarget.transform, EnemyTarget.GetComponent<NavMeshAgent>().agentTypeID);
				return true;

			}
			return false;
		}


		public override bool KillCharacter()
		{
			m_combatHandler.KillCharacter();
			return true;
		}

		public override bool IsKnockedOut()
		{
			return m_combatHandler.IsKnockedOut();
		}

		public override int GetCurrentLife()
		{
			return m_combatHandler.CurrentHealth;
		}

		public override int GetMaxLife()
		{
			return m_combatHandler.MaxHealth;
		}

		public override void Despawn(bool deathByCombat)
		{
			if (deathByCombat)
			{

				// Loot drops only for a combat death, from the override library when the spawn
				// profile asked for one.
				Singleton<LootSystem>.Instance.ProcessLootSequence(m_overrideLootLibrary ? m_overrideLibrary : m_lootLibrary, transform);
			}
			m_overrideLootLibrary = false;
			m_overrideLibrary = LootSystem.AILootLibrary.None;
			m_combatHandler.Death();
			// The spawner is told last, after Death, so it gets a body that has already finished
			// dying.
			if (this.OnCanRespawn != null)
			{
				this.OnCanRespawn(this, this.m_spawnType);
			}
		}
		public virtual void OnBeforeSpawn(SpawnProfileEntry profileEntry)
		{
			if (profileEntry!=null && profileEntry.dialogueRegistration)
			{
				// A DialogueParticipant is added for each spawn that asks for dialogue
				// registration; OnDespawn destroys it. Rebind resets the animator before the body
				// appears.
				m_dialogueParticipant = this.gameObject.AddComponent<DialogueParticipant>();
				m_dialogueParticipant.ParticipantType = profileEntry.participant;
			}
			m_animator.Rebind();
		}
		public virtual void OnSpawn(SpawnProfileEntry profileEntry)
		{
			// Health, exhaustion and knockout are reset before sight and movement come back on, so
			// a reused body starts fresh.
			if (m_combatHandler != null)
			{
				m_combatHandler.FullHeal();
				m_combatHandler.ResetExhaustLevel();
				m_combatHandler.ResetKnockOut();
				
			}
			m_sightSystem.enabled = true;
			m_spawnProfileEntry = profileEntry;

			if (m_spawnProfileEntry != null)
			{
				if (m_spawnProfileEntry.path != null)
				{
					// The profile path replaces the default patrol route, starting at the given
					// waypoint. OnDespawn clears it back to null.
					m_patrolSystem.SetWayPointPath(m_spawnProfileEntry.path, m_spawnProfileEntry.waypointID);
				}
				if (m_spawnProfileEntry.overrideLootLibrary)
				{
					m_overrideLootLibrary = true;
					m_overrideLibrary = profileEntry.overrideLibrary;
				}
			}
			m_movementSystem.enabled = true;
			// StartUp is started here as well as in OnEnable, so both can run. Each waits for the
			// movement setup and then issues its own first order.
			StartCoroutine(StartUp());
			if (m_loopingMovementSound != null)
			{
				m_loopingMovementSound.PlayEvent();
			}
			if (profileEntry != null)
			{
				m_overrideLootLibrary = profileEntry.overrideLootLibrary;
			}
			else
			{
				m_overrideLootLibrary = false;
			}
			// Unfreezes the rigidbody last; a stationary body stays frozen.
			FreezeCharacter(false);
		}

		public virtual void OnDespawn()
		{
			m_alive = false;
			// Clearing targets and then moving back to the patrol start position leaves the pooled
			// body ready for the next OnSpawn.
			EnemyTarget = null;
			EnemyLastAttackedIt = null;
			if (m_movementSystem)
				m_movementSystem.enabled = false;
			if (m_patrolSystem)
			{
				m_patrolSystem.SetWayPointPath(null, 0);
				this.transform.position = m_patrolSystem.GetStartPos();
			}

			if (m_loopingMovementSound != null)
			{
				m_loopingMovementSound.StopEvent();
			}
			if(m_dialogueParticipant != null)
			{
				GameObject.Destroy(m_dialogueParticipant);
			}
			if (m_sightSystem)
			{
				// Removes this body from the visible lists of other bodies so none keeps tracking
				// a despawned one.
				m_sightSystem.RemoveYourSelfFromVisableEnemies();
			}
			EndAttack();
		}
		public BaseObject GetBaseObject()
		{
			return this;
		}
		public virtual void Affiliate(Region region)
		{
			m_region = region;
		}
		public override bool EnableSpecialVFX(bool value, int unit)
		{
			// Out-of-range units return false and change nothing.
			if (m_specialVFXs.Length > unit)
			{
				m_specialVFXs[unit].SetActive(value);
				return true;
			}
			return false;
		}

		public bool GetBossRoomInteractionBool(int interaction)
		{
			return m_characterAnimatorController.GetBossRoomInteraction(interaction);
		}
		public void SetBossRoomInteractionBool(bool value, int interaction)
		{
			m_characterAnimatorController.SetBossRoomInteraction(value, interaction);
		}

		private YieldableEvent.OnEventCompletedHandler m_emoteCallback;
		private YieldableEvent m_yieldableEventInstance;

		/// <summary>
		/// Sets animator parameters and stores the callback and instance so EndEmote can invoke
		/// the callback.
		/// </summary>
		public override void TriggerEmote(DialogEmotes emote, YieldableEvent.OnEventCompletedHandler callback = null, YieldableEvent instance = null)
		{
			// The callback and instance are kept until EndEmote. A later TriggerEmote replaces
			// them, and the earlier callback is then never called.
			m_emoteCallback = callback;
			m_yieldableEventInstance = instance;
			m_characterAnimatorController.SetEmoteType((int)emote);
			m_characterAnimatorController.SetEmote(true);
		}

		public override void EndEmote()
		{
			m_characterAnimatorController.SetEmote(false);
			// The callback is cleared after it is invoked, so a repeated EndEmote calls it only
			// once.
			if(m_emoteCallback != null)
			{
				m_emoteCallback.Invoke(m_yieldableEventInstance);
				m_emoteCallback = null;
				m_yieldableEventInstance = null;
			}
		}

		#region spawning
		protected Region m_region;
		#endregion
	}
}
