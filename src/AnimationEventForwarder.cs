/*
 * Passes an animation event string to the IAnimationEventListener component on each target object,
 * skipping null targets and targets that have no listener.
 */
using UnityEngine;

public class AnimationEventForwarder : MonoBehaviour
{
    [SerializeField] GameObject[] m_targets = null;


    void HandleAnimationEvent(string eventID)
    {
        for (int i = 0; i < m_targets.Length; i++)
        {
            if (m_targets[i] != null)
            {
                IAnimationEventListener listener = m_targets[i].GetComponent<IAnimationEventListener>();
                if (listener != null) listener.HandleAnimationEvent(eventID);
            }
        }
    }
}
