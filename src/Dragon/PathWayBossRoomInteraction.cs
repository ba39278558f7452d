/*
 * Tracks whether either exploration player stands inside this object's box, and mirrors that into
 * a camera switch on entering and leaving and a boss-room flag on every registered boss. Awake
 * turns the BoxCollider into a world-space axis-aligned box once. Update reads both player
 * positions each frame, optionally only for listed tags, and tests them against that box. Trigger
 * toggles a set of path objects on and off, and the navigation obstacle is enabled exactly when
 * the path is off.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Sellaren.Dragon
{
    [RequireComponent(typeof(BoxCollider))]
    public class PathWayBossRoomInteraction : BossRoomInteraction
    {
        [SerializeField]
        private bool m_DisableRendersOnEnable = true;

        /// <summary>
        /// Path objects switched by Trigger. OnEnable deactivates them, hiding their renderers
        /// first when m_DisableRendersOnEnable is set.
        /// </summary>
        [SerializeField]
        private GameObject[] m_path = null;

        [SerializeField]
        private bool m_enableRendersOnTrigger = false;
        /// <summary>
        /// When non-empty, only players whose tag appears here have their inside state refreshed;
        /// the others keep their last value.
        /// </summary>
        [SerializeField]
        private string[] m_OnlyInteractWithPlayersWithFollowingTags = null;

        [SpaceAttribute]
        [SerializeField]
        private BossRoomCameras.BossRoomcamera m_cameraOnEnter = BossRoomCameras.BossRoomcamera.None;

        [SerializeField]
        private BossRoomCameras.BossRoomcamera m_cameraOnExit = BossRoomCameras.BossRoomcamera.None;

        /// <summary>
        /// Index of the boss-room flag that CharacterInTrigger raises and clears.
        /// </summary>
        [SerializeField]
        private int m_bossInteraction = 0;


        private NavMeshObstacle m_obstacle = null;
        /// <summary>
        /// Toggled by Trigger; OnEnable hides the path objects without clearing it.
        /// </summary>
        private bool active = false;
        private bool m_characterInTrigger = false;
        private bool m_scribblerInsideArea = false;
        private bool m_patchInsideArea = false;
        private Transform m_patch = null;
        private Transform m_scribbler = null;
        /// <summary>
        /// World-space corners of the trigger box, computed once in Awake. Moving or rotating the
        /// object afterwards does not update them.
        /// </summary>
        private Vector3 MaxVec;
        private Vector3 MinVec;

        /// <summary>
        /// Setting true switches to the enter camera and raises the boss flag; false switches to
        /// the exit camera and clears it. Bosses whose flag already matches are left untouched, and
        /// the camera is switched only when the value changes.
        /// </summary>
        public bool CharacterInTrigger
        {
            get
            {
                return m_characterInTrigger;
            }
            set
            {
                bool changed = value != m_characterInTrigger;
                m_characterInTrigger = value;
                if (value)
                {                   
                    if (changed)
                    {
                        BossRoomCameras.Instance.TriggerCamera(m_cameraOnEnter);
                    }
                    for (int I = 0; I < m_Bossspawnables.Count; I++)
                    {
                        if (!m_Bossspawnables[I].GetBossRoomInteractionBool(m_bossInteraction))
                        {                            
                            m_Bossspawnables[I].SetBossRoomInteractionBool(true, m_bossInteraction);
                        }
                    }
                        
                    
                }
                else if (!value)
                {
                    if (changed)
                    {
                        BossRoomCameras.Instance.TriggerCamera(m_cameraOnExit);
                    }
                    for (int I = 0; I < m_Bossspawnables.Count; I++)
                    {
                        if (m_Bossspawnables[I].GetBossRoomInteractionBool(m_bossInteraction))
                        {                            
                            m_Bossspawnables[I].SetBossRoomInteractionBool(false, m_bossInteraction);
                        }
                    }
                        
                }
                
            }
        }
        public bool ScribblerInsideArea
        {
            get
            {
                return m_scribblerInsideArea;
            }
            set
            {
                m_scribblerInsideArea = value;
            }
        }

        public bool PatchInsideArea
        {
            get
            {
                return m_patchInsideArea;
            }
            set
            {
                m_patchInsideArea = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_obstacle = this.GetComponent<NavMeshObstacle>();
            BoxCollider BC = this.GetComponent<BoxCollider>();
            MaxVec = new Vector3();
            MinVec = new Vector3();
            // Corners are scaled by the object's own local scale only. For example, centre
            // (0,0,0), size (2,4,6), unit scale and no rotation give (1,2,3) and (-1,-2,-3); at
            // position (10,0,0) the box spans X 9..11.
            MaxVec.x = (BC.center.x + BC.size.x / 2) * transform.localScale.x;
            MinVec.x = (BC.center.x - BC.size.x / 2) * transform.localScale.x;
            MaxVec.y = (BC.center.y + BC.size.y / 2) * transform.localScale.y;
            MinVec.y = (BC.center.y - BC.size.y / 2) * transform.localScale.y;
            MaxVec.z = (BC.center.z + BC.size.z / 2) * transform.localScale.z;
            MinVec.z = (BC.center.z - BC.size.z / 2) * transform.localScale.z;
            // Only the two corners are rotated, so under rotation the pair can stop enclosing the
            // box; they are reordered per axis so CheckIfInside can compare axes directly.
            MaxVec = this.transform.rotation * MaxVec;
            MinVec = this.transform.rotation * MinVec;
            // Saved because MaxVec is overwritten on the next line before MinVec is computed from
            // it.
            Vector3 rotatedMax = MaxVec;
            // With a 90 degree turn about Y, (1,2,3) becomes (3,2,-1) and (-1,-2,-3) becomes
            // (-3,-2,1). Taking the per-axis max and min restores (3,2,1) and (-3,-2,-1).
            MaxVec = Vector3.Max(MaxVec, MinVec);
            MinVec = Vector3.Min(rotatedMax, MinVec);
            MaxVec += transform.position;
            MinVec += transform.position;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            for (int i = 0; i < m_path.Length; i++)
            {
                if (m_DisableRendersOnEnable)
                {
                    Renderer R = m_path[i].GetComponent<Renderer>();
                    if (R != null)
                    {
                        R.enabled = false;
                    }

                }
                m_path[i].SetActive(false);
            }
        }

        private void Update()
        {
            // Nothing is tracked until the game and both exploration players exist; until then the
            // flags and camera stay as they were.
            if (DragonGlobalAccessor.DragonGame != null && DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer() != null && DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer() != null)
            {
                // The controlled character is taken as the scribbler when its type reports PLAYER
                // and as the patch otherwise, so the two fields follow the characters rather than
                // which one is controlled.
                if (DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == eScribblerPatchFSM.PLAYER)
                {
                    m_scribbler = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().transform;
                    m_patch = DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer().transform;
                }
                else
                {
                    m_patch = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().transform;
                    m_scribbler = DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer().transform;
                }
                if (m_OnlyInteractWithPlayersWithFollowingTags.Length > 0)
                {
                    for (int I = 0; I < m_OnlyInteractWithPlayersWithFollowingTags.Length; I++)
                    {
                        // Each listed tag is matched against the patch first, so if both players
                        // share a tag, only the patch is refreshed by it.
                        if (m_OnlyInteractWithPlayersWithFollowingTags[I] == m_patch.tag)
                        {
                            PatchInsideArea = CheckIfInside(m_patch.position);
                        }
                        else if (m_OnlyInteractWithPlayersWithFollowingTags[I] == m_scribbler.tag)
                        {
                            ScribblerInsideArea = CheckIfInside(m_scribbler.position);
                        }
                    }
                }
                else
                {
                    PatchInsideArea = CheckIfInside(m_patch.position);
                    ScribblerInsideArea = CheckIfInside(m_scribbler.position);
                }
                
                // Assigned every frame; the camera switches only on change, the boss flags are kept in sync.
                CharacterInTrigger = PatchInsideArea || ScribblerInsideArea ;
            }
        }

        private bool CheckIfInside (Vector3 position)
        {
            // The comparisons are strict, so a point lying exactly on a face counts as outside.
            return position.x < MaxVec.x && position.y < MaxVec.y && position.z < MaxVec.z && position.x > MinVec.x && position.y > MinVec.y && position.z > MinVec.z;
        }

        public override void Trigger()
        {
            
            active = !active;
            for (int i = 0; i < m_path.Length; i++)
            {
                if (m_enableRendersOnTrigger)
                {
                    Renderer R = m_path[i].GetComponent<Renderer>();
                    if (R != null)
                    {
                        R.enabled = active;
                    }

                }
                m_path[i].SetActive(active);
            }
            
            if (m_obstacle != null)
            {
                // The obstacle blocks navigation only while the path is hidden, and stops blocking
                // once the path appears.
                m_obstacle.enabled = !active;
            }
        }
    }
}
