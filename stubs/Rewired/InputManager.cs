// Stand-in for the Rewired input package: Rewired.InputManager, the scene object that starts Rewired. While it lives ReInput is ready with one player per name in m_playerNames.
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        [SerializeField]
        private string[] m_playerNames = { "Player0" };

        private static InputManager s_current;

        private void Awake()
        {
            if (s_current != null && s_current != this)
            {
                Debug.LogError("[Rewired] A Rewired InputManager already exists; " + name + " is ignored.");
                return;
            }
            s_current = this;
            ReInput.Initialize(m_playerNames);
        }

        private void OnDestroy()
        {
            if (s_current == this)
            {
                s_current = null;
                ReInput.Shutdown();
            }
        }
    }
}
