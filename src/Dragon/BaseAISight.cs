using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon {
    /// <summary>
    /// Sight trigger whose box grows in x and z between patrol and combat size. Bodies inside it
    /// are tracked as visible and fed to m_AIBody as targets.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class BaseAISight : MonoBehaviour {

        [SerializeField] protected AIStateMachineBody m_AIBody;
        [SerializeField] string[] m_ignoreTags;
        [Tooltip("Is used to Reduce the count of characters targeting a character so that it has a higher liklyhood of being targeted")]
        [SerializeField]
        string[] m_PriorityTags;
        protected List<AIStateMachineBody> m_visableEnemies;

        BoxCollider m_collider;
        [Space]
        [SerializeField] protected float m_patrolSightSize = 8;
        [SerializeField] protected float m_combatSightSize = 20;

        bool m_expanding = false;
        bool m_CombatMode = false;

        [Space]
        [SerializeField] protected float m_ySize = 0.2f;
        [Space]
        [SerializeField] protected float m_AngleAllowens = 10.0f;
        [SerializeField] protected float m_SightDistance = 45.0f;

        [SerializeField] protected float m_minOffsetForClosestEnemy = 1.0f;

        [SerializeField] private float m_expandSpeed = 1.0f;
        [SerializeField] protected GameObject m_playFromThisGameObject;
        [Header("Audio Settings")]
        [SerializeField] private float m_timeBetweenEnemyCallOut = 5f;
        private string m_SeenVOEvent = "VoxSpotted";
        LoadAudioBanks m_audioBanks;
	
		// Gets the priority tags
		public string [] PriorityTags { get { return m_PriorityTags; } }
		
		/// <param name="tag">String to compare with ignoring tags</param>
		/// <returns>true if the tag to compare with is on the ignore list</returns>
		public bool ShouldIgnore( string tag )
		{
			for ( int i = 0; i < m_ignoreTags.Length; i++ ) {
				if ( m_ignoreTags[i] == tag ) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// unity's Awake, used to initilize variables
		/// </summary>
		protected virtual void Awake ()
        {
            // Created in Awake, before OnEnable and OnDisable use it.
            m_visableEnemies = new List<AIStateMachineBody>();
            m_collider = GetComponent<BoxCollider>();
            m_CombatMode = false;
            if (m_playFromThisGameObject == null)
            {
               m_playFromThisGameObject = gameObject;
            }
            m_audioBanks = GetComponentInParent<LoadAudioBanks>();
        }

        protected virtual void OnDisable()
        {
            m_visableEnemies.Clear();
        }

        protected virtual void OnEnable()
        {
            // sets the base size of the AI sight to the patrol size
            StartCoroutine(ExpandCollider(m_patrolSightSize, true));

        }
        
        /// <summary>
        /// Can be called from the Game object this script is attached to
        /// </summary>
        public void Reboot()
        {
            // Restarts from zero at patrol size. This also turns combat mode off, unless both
            // sizes are equal.
            StartCoroutine(ExpandCollider(m_patrolSightSize, true));
        }

		protected virtual void TriggerEnemyCharacterSeenVO()
		{
			// Calls out only after the cooldown since the last callout, outside combat and not
			// during dialog. With a VO identifier the event name is prefixed, so an identifier X
			// posts XVoxSpotted.
			if ( MusicCombatController.Instance.TimeSinceEnemyCalledOut >= m_timeBetweenEnemyCallOut && DragonGlobalAccessor.DragonGame.CurrentCombatState != CombatState.InCombat && m_AIBody.GetCurrentState() != AIStateMachineBody.AIState.Dialog ) {
                MusicCombatController.Instance.EnemyCallOut();
                string eventID = m_SeenVOEvent;
                if(m_audioBanks != null)
                {
                    eventID = m_audioBanks.VOIdentifier + m_SeenVOEvent;
                }
                Fabric.EventManager.Instance.PostEvent(eventID, Fabric.EventAction.PlaySound, null, m_playFromThisGameObject /* character requesting it */);
            }
        }

        /// <summary>
        /// changes the collider of this sight trigger
        /// </summary>
        /// <param name="size">the new size of the trigger</param>
        /// <param name="FromZero">if it should animate from the center of the object</param>
        /// <returns></returns>
        IEnumerator ExpandCollider(float size, bool FromZero = false)
        {
            // m_expanding stays true until the animation ends, and the enter and exit handlers
            // hold back while it is set.
            m_expanding = true;
            //Animate the Collider Sie to apear lise it is expanding alerting enemy,s
            float startTime = Time.time;
            float expandingDone = 0;
            bool Done = false;
            // Decided at the start, so Alert does not start a second expansion while this one
            // runs.
            m_CombatMode = (size == m_combatSightSize);
            Vector3 currentSize = Vector3.zero;
            if (!FromZero)
                currentSize = m_collider.size;

            Vector3 NewSize = new Vector3(size, m_ySize, size);
            while (!Done)
            {
                //how far lerped the expansion is
                expandingDone = (Time.time - startTime) * m_expandSpeed;
                if (expandingDone >= 1.0f)
                {
                    Done = true;
                    m_expanding = false;
                    m_collider.size = NewSize;
                }
                else
                {
                    m_collider.size = Vector3.Lerp(currentSize, NewSize, expandingDone);
                }

                yield return null;
            }


        }

        /// <summary>
        /// adds a character entering the sight trigger as a visible enemy unless its tag is ignored
        /// </summary>
        /// <param name="other"></param>

        public virtual void OnTriggerEnter(Collider other)
        {
            //can catch its self if close range
            //Can hit sides

            if (m_AIBody.IsAlive())
            {
                // Only bodies count, and an ignored tag returns before the callout. The callout
                // plays for the first body seen. Nearby enemies are alerted, and this sight
                // expands, only when the box is not already at combat size and is not animating.
                AIStateMachineBody body = other.gameObject.GetComponent<AIStateMachineBody>();

                if (body != null)
                {
                    for (int i = 0; i < m_ignoreTags.Length; i++)
                    {
                        if (other.CompareTag(m_ignoreTags[i]))
                            return;
                    }
                    if(m_visableEnemies.Count == 0)
                    {
                        TriggerEnemyCharacterSeenVO();
                    }
                    AddVisableEnemy(body);
                    body.Spotted(m_AIBody.gameObject);
                    if (m_collider.size.x != m_combatSightSize && (!m_expanding))
                    {
                        AlertOthers();
                        Alert();
                    }
                }
            }

        }
        /// <summary>
        /// Update 
        /// make sure that no dead enemies are in the list
        /// improvment is to have the AIState machine tell the sight machine that is is dead instaed of checking it here
        /// </summary>
        private void Update()
        {
            // Iterates backwards so RemoveAt does not skip the next entry.
            for (int i = m_visableEnemies.Count - 1; i >= 0; i--)
            {
                if (m_visableEnemies[i] == null || m_visableEnemies[i].isActiveAndEnabled == false)
                {
                    m_visableEnemies.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// works based on the scenario that a enemy being attacked send out an alert that other body's have aggrod it so they came to 'help'
        /// </summary>
        public void AlertOthers()
        {
            int layerMask = 0;
            // Checks only colliders on the Player and Enemy layers within three times the combat
            // size (20 gives 60). Only AIStateMachineBodyEnemy components are alerted.
            layerMask |= 1 << LayerMask.NameToLayer("Player");
            layerMask |= 1 << LayerMask.NameToLayer("Enemy");

            Collider[] surroundingEnemies =
                Physics.OverlapSphere(transform.position, m_combatSightSize * 3, layerMask);

            AIStateMachineBodyEnemy enemy;
            for (int i = 0; i < surroundingEnemies.Length; i++)
            {
                enemy = surroundingEnemies[i].GetComponent<AIStateMachineBodyEnemy>();
                if (enemy != null)
                {
                    enemy.AlertSight();
                }
            }
        }

        /// <summary>
        /// changes the sight distance to the combat size so the ai is aggro
        /// </summary>
        public void Alert()
        {
            // Does nothing once combat mode is on, including while the combat expansion is still
            // running.
            if (!m_CombatMode)
            {
                StartCoroutine(ExpandCollider(m_combatSightSize));

            }
        }

        /// <summary>
        /// slear the list of visable enemies
        /// </summary>
        public void ClearEnemies()
        {
            m_visableEnemies.Clear();
        }

        /// <summary>
        /// if the enemy leaves the trigger place remove the enemy, if expanding keep them since the trigger expanded other wise if the list is empty then reboot the sight
        /// </summary>
        /// <param name="other"></param>
        public virtual void OnTriggerExit(Collider other)
        {
            //if ai is un aggro then remove target

            if (m_AIBody.IsAlive())
            {
                AIStateMachineBody body = other.gameObject.GetComponent<AIStateMachineBody>();
                if (body != null)
                {
                    RemoveVisableEnemy(body);
                    // Nothing is reset while the box is animating. Otherwise sight shrinks back to
                    // patrol size once every remaining entry is knocked out or none remain.
                    if (!m_expanding)
                    {
                        if (!CheckAliveEnemies())
                        {
                            Reboot();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// adds the enemy to the list and sets the enemy if none have been set
        /// </summary>
        /// <param name="enemy"></param>
        /// <returns></returns>
        public virtual bool AddVisableEnemy(AIStateMachineBody enemy)
        {
           

            // if value has been found the value can be ether added or just set as the new enemy
            if (!m_visableEnemies.Contains(enemy))
            {
               
                m_visableEnemies.Add(enemy);

                // A new target is set only when the body has no valid one, so seeing more bodies
                // never switches an existing target. Returns true if the body was added or became
                // the target.
                if (!m_AIBody.HasValidEnemyTarget())
                {
                    m_AIBody.SetEnemyTarget(enemy);
                    m_AIBody.Combat();
                }
                return true;

            }
            else
            {
                if (!m_AIBody.HasValidEnemyTarget())
                {
                    m_AIBody.SetEnemyTarget(enemy);
                    m_AIBody.Combat();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// removes an enemy from the list and replaces the enemy target if it has been removed as the enemy target
        /// </summary>
        /// <param name="enemy"></param>
        /// <returns></returns>
        public virtual bool RemoveVisableEnemy(AIStateMachineBody enemy)
        {

            //remove the enemy.
            if (m_visableEnemies.Contains(enemy))
            {
                m_visableEnemies.Remove(enemy);
                if (m_AIBody.GetEnemyTarget() == enemy)
                {

                    // When the current target leaves, the first remaining entry that
                    // SetEnemyTarget accepts becomes the target, in list order. If none is
                    // accepted, the target is cleared. Returns true only on a retarget.
                    if (m_visableEnemies.Count == 0)
                    {
                        m_AIBody.RemoveEnemyTarget();
                    }
                    else
                    {
                        for (int i = 0; i < m_visableEnemies.Count; i++)
                        {
                            if (m_AIBody.SetEnemyTarget(m_visableEnemies[i]))
                            {
                                return true;
                            }
                        }
                        m_AIBody.RemoveEnemyTarget();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// returns true if any entry in the list is missing or not knocked out
        /// if the list is empty return false;
        /// </summary>
        /// <returns></returns>
        protected bool CheckAliveEnemies()
        {
            // A null entry counts as alive, so a destroyed body keeps this true until Update
            // removes it.
            if (m_visableEnemies.Count != 0)
            {
                for (int i = 0; i < m_visableEnemies.Count; i++)
                {
                    if (!(m_visableEnemies[i] != null && (m_visableEnemies[i].IsKnockedOut())))
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// checks for alive enemies and returns all enemies in sight
        /// </summary>
        /// <returns></returns>
        public virtual AIStateMachineBody[] GetVisableEnemies()
        {
            CheckAliveEnemies();
            // ToArray returns a copy, so callers cannot change the tracked list.
            return m_visableEnemies.ToArray();
        }

        /// <summary>
        /// Loops through each enemy in the vision and tells them to remove themselves if this AI is in their vision
        /// </summary>
        public virtual void RemoveYourSelfFromVisableEnemies()
        {
            for (int i = 0; i < m_visableEnemies.Count; i++)
            {
                m_visableEnemies[i].RemoveVisableEnemy(m_AIBody);
            }
        }

        /// <summary>
        /// checks if an sepecific enemy is in sight
        /// </summary>
        /// <param name="enemy">AIStateMachineBody to check if the player can see it</param>
        /// <returns></returns>
        public virtual bool canSeeEnemy(AIStateMachineBody enemy)
        {

            if (m_visableEnemies.Contains(enemy))
            {
                AIStateMachineBody body = enemy.GetComponent<AIStateMachineBody>();
                if (body.IsAlive() && body.IsVisible)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        ///  checks if the AIbody is pointing the body towards the direction of target
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAimingAtTarget()
        {
            if (m_AIBody.GetEnemyTarget() != null)
            {
                AIStateMachineBody target = m_AIBody.GetEnemyTarget();

                Vector3 direction = target.transform.position - transform.position;
                // Height is ignored, so only the horizontal angle, in degrees, must be under
                // m_AngleAllowens.
                direction.y = 0;
                Vector3 fwd = transform.forward;

                float angle = Vector3.Angle(fwd, direction);

                if (angle < m_AngleAllowens)
                {

                    return true;

                }

            }
            return false;
        }

        /// <summary>
        /// ray cast towards the enemy target to see if the ai has line of the target starting slighty offsetted upwards
        /// </summary>
        /// <param name="EnemyTarget"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public virtual bool LOsOfTarget(Transform EnemyTarget, float distance)
        {

            // Aims 0.5 above the target's pivot. The first hit within distance must be the
            // target's own transform, so anything in between blocks sight.
            Vector3 raycastTarget = new Vector3(EnemyTarget.position.x,
                EnemyTarget.position.y + 0.5f,
                EnemyTarget.position.z);

            RaycastHit hit;

            if (Physics.Raycast(transform.position,
                raycastTarget - transform.position,
                out hit,
                distance))
            {
                
                if (hit.transform == EnemyTarget.transform)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// loop through all visable enemys to find the totally closest enemy
        /// </summary>
        /// <returns>closest enemy otherwise null</returns>
        public virtual AIStateMachineBody GetClosestEnemy()
        {
            float distance = 0;
            float tempD;
            AIStateMachineBody enemy = null;


            //gets ht efirst enemy in the list that is awake
            if (m_visableEnemies.Count >= 1)
            {
                // index ends at the first usable entry, so the second pass starts there.
                int index=0;
                for (int i = 0; i < m_visableEnemies.Count; i++)
                {
                   
                    //first iteraiton
                    if (!m_visableEnemies[i].IsKnockedOut() && m_visableEnemies[i].IsVisible)
                    {
                        enemy = m_visableEnemies[i];
                        distance = Vector3.Distance(transform.position, enemy.transform.position);
                        break;

                    }
                    index++;
                }
                //start check from the valid value
                if (enemy != null)
                {
                    for (; index < m_visableEnemies.Count; index++)
                    {
                        //gets the offset and checks to the second value of distance
                        tempD = Vector3.Distance(transform.position, m_visableEnemies[index].transform.position);


                        // A later entry replaces the current pick only when it is closer by more
                        // than m_minOffsetForClosestEnemy. With the pick at distance 10 and an
                        // offset of 1, it must be under 9.
                        if (distance > tempD + m_minOffsetForClosestEnemy)
                        {
                            if (!m_visableEnemies[index].IsKnockedOut() && m_visableEnemies[index].IsVisible)
                            {
                                enemy = m_visableEnemies[index];
                                distance = tempD;
                            }
                        }

                    }

                    return enemy;
                }
            }

            return null;
        }

        /// <summary>
        /// looks through the enemy list to see if any are lese than the minDistance
        /// </summary>
        /// <param name="minDistance"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public virtual bool HasEnemyCloserThan(float minDistance, int amount)
        {
            int currentAmount = 0;
            for (int i = 0; i < m_visableEnemies.Count; i++)
            {
                // Only strictly closer enemies count. With amount zero or less, one close enemy is
                // still needed to return true.
                if (minDistance > Vector3.Distance(transform.position, m_visableEnemies[i].transform.position))
                {
                    currentAmount += 1;
                    if (currentAmount >= amount)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


    }
}
