/*
 * Marks one end of a region link and forwards triggers to the linker that owns it. A linker claims
 * the anchor through RegisterLinker, and OnValidate caches the link that linker holds for this
 * anchor. Trigger asks the linker to perform the link, passing the cached link when there is one.
 * The region and the collider are stored so that other code can read the region and switch this
 * trigger on or off.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class TriggerRegionLinkEvent : TriggerEvent
    {
        [SerializeField] private RegionLinker m_regionLinker;
        [SerializeField] private string m_regionDescription;
        [SerializeField] private Transform m_leaderSpawn;
        [SerializeField] private Transform m_followerSpawn;
        [SerializeField] private Transform m_enterDestination;
        [SerializeField] private Transform m_exitDestination;
        [SerializeField] private bool m_directSpawn;
        /// <summary>
        /// Hidden in the inspector and written only by OnValidate, which clears it first and
        /// refills it only when the linker has a link to this anchor.
        /// </summary>
        [SerializeField, HideInInspector] private RegionLink m_regionLink;

        private Region m_region;

        // Cached members
        private Collider m_regionTrigger;

        public Transform LeaderSpawn
        {
            get
            {
                return m_leaderSpawn;
            }

            set
            {
                m_leaderSpawn = value;
            }
        }

        public Transform FollowerSpawn
        {
            get
            {
                return m_followerSpawn;
            }

            set
            {
                m_followerSpawn = value;
            }
        }

        public Transform EnterDestination
        {
            get
            {
                return m_enterDestination;
            }

            set
            {
                m_enterDestination = value;
            }
        }

        public Transform ExitDestination
        {
            get
            {
                return m_exitDestination;
            }

            set
            {
                m_exitDestination = value;
            }
        }

        /// <summary>
        /// True only while no linker has claimed this anchor.
        /// </summary>
        public bool CanPropogateLinker { get { return m_regionLinker == null; } }
        public Region Region { get { return m_region; } }
        public RegionLink Link { get { return m_regionLink; } }
        public bool DirectSpawn { get { return m_directSpawn; } }

        public void OnValidate()
        {
            // Set to null in case the link was found in a destroyed scene.
            m_regionLink = null;

            if (m_regionLinker != null)
            {
                RegionLink result = m_regionLinker.GetLinkToAnchor(this);
                if (result != null)
                {
                    m_regionLink = result;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_regionTrigger = this.GetComponent<Collider>();
        }

        /// <summary>
        /// The first linker wins: it is stored and 1 is returned. Any later linker gets 0 and
        /// leaves the stored one in place.
        /// </summary>
        public int RegisterLinker(RegionLinker linker)
        {
            if (m_regionLinker == null)
            {
                m_regionLinker = linker;
                return 1;
            }

            return 0;
        }

        public void RegisterRegion(Region region)
        {
            m_region = region;
        }

        // Event Handlers
        public override void Trigger(Collider collider, GameObject sender)
        {
            // Without a cached link, the linker is called with the anchor alone; otherwise the
            // cached link is passed along.
            if (m_regionLink == null)
            {
                m_regionLinker.PerformRegionLink(this);
            }
            else
            {
                m_regionLinker.PerformRegionLink(this, m_regionLink);
            }
        }

        // Methods
        public void SetRegionTriggerEnabled(bool enable)
        {
            // If the object has no collider, this call does nothing.
            if (m_regionTrigger != null)
            {
                m_regionTrigger.enabled = enable;
            }
        }
    }
}
