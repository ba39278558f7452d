/*
 * Holds one airstrike option's type, name and description as set in the inspector, and shows
 * selection by setting a Selected bool on its animator; callers can also show or hide the whole
 * panel.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;
    using UnityEngine.UI;

    public class HUD_AirstrikePannel : MonoBehaviour
    {
        [SerializeField] private AirstrikeType                          m_type;
        [SerializeField] private Animator                               m_animator;
        [SerializeField] private string                                 m_airStrikeName;
        [SerializeField] private string                                 m_airStrikeDescription;
        
        /// <summary>
        /// Hashed once per instance, so Select and DeSelect pass an int rather than hashing the
        /// string on each call.
        /// </summary>
        private          int                                            m_selectedHash  = Animator.StringToHash("Selected");


        public AirstrikeType Type { get {return m_type; } }
        public string Name { get { return m_airStrikeName; } }
        public string Description { get {return m_airStrikeDescription; } }


        private void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
           
        }


        public void Select()
        {
            m_animator.SetBool(m_selectedHash, true);
        }

        public void DeSelect()
        {
            m_animator.SetBool(m_selectedHash, false);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Reads activeSelf, so it reports this object's own flag even when a parent is inactive.
        /// </summary>
        public bool IsActive()
        {
            return gameObject.activeSelf;
        }
    }
}
