/*
 * Builds a press-and-hold control at runtime. On Awake it clones the prefab under this object,
 * then hands the clone's fill component the three hold sounds and, when m_setActionID is on, the
 * input action tag. Other code reaches that component through ButtonFill. ButtonFill stays null
 * until Awake has run, and also when the clone has no PlatformButtonFillImage.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class AddPressAndHoldButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_pressAndHoldPrefab = null;

        [SerializeField]
        private bool m_setActionID = false;

        [SerializeField]
        protected InputActionTagIndex actionID;
     
        [Header("Audio Events")]
        [SerializeField]
        private PostFabricEvent m_sndHoldFillEvent = null;
        [SerializeField]
        private PostFabricEvent m_sndHoldCompleteEvent = null;
        [SerializeField]
        private PostFabricEvent m_sndHoldCancelEvent = null;
        
        private GameObject m_pressAndHold = null;
        private PlatformButtonFillImage m_buttonFill = null;

        public PlatformButtonFillImage ButtonFill { get { return m_buttonFill; } }

        private void Awake()
        {
            m_pressAndHold = GameObject.Instantiate(m_pressAndHoldPrefab);
            if (m_pressAndHold != null)
            {
                // Passing false keeps the clone's local layout relative to this parent instead of
                // preserving its world placement; the next line then centres it on the parent.
                m_pressAndHold.transform.SetParent(transform, false);
                m_pressAndHold.transform.localPosition = Vector3.zero;
                m_buttonFill = m_pressAndHold.GetComponent<PlatformButtonFillImage>();

                if (m_buttonFill != null)
                {
                    m_buttonFill.SetFabricEvents(m_sndHoldFillEvent, m_sndHoldCompleteEvent, m_sndHoldCancelEvent);

                    if (m_setActionID)
                    {
                        m_buttonFill.SetActionID(actionID);
                    }
                }
            }
        }
    }
}
