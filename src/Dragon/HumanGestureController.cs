/*
 * Plays a random idle gesture on a human animator after a random delay. StartGestureTime picks a
 * delay between the minimum and maximum, picks a trigger from all four gestures or from the
 * two-gesture weak list, and arms the timer. Further calls are ignored until the gesture fires or
 * ResetGestureTimer disarms it. LateUpdate counts the delay down with frame time, sets the trigger
 * when it reaches zero, then disarms so the next StartGestureTime can choose again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HumanGestureController : BaseObject
    {
        [SerializeField]
        private Animator m_humanAnimator;

        [SerializeField]
        private float m_minGestureTime = 6.0f;
        [SerializeField]
        private float m_maxGestureTime = 10.0f;

        /// <summary>
        /// Trigger names are hashed once per instance, so SetTrigger can take the int id.
        /// </summary>
        private int m_animatorGestureHooray = Animator.StringToHash("GestureHooray");
        private int m_animatorGestureOpenArms = Animator.StringToHash("GestureOpenArms");
        private int m_animatorGesturePetPatch = Animator.StringToHash("GesturePetPatch");
        private int m_animatorGestureSearching = Animator.StringToHash("GestureSearching");

        private float m_executeRandomGestureTime;
        private bool m_willExecuteGesture = false;

        private List<int> m_randomGestures = new List<int>();
        private List<int> m_randomGesturesWeak = new List<int>();

        private int m_currentAnimatorTrigger = -1;

        protected override void Awake()
        {
            base.Awake();
            m_randomGestures.Add(m_animatorGestureHooray);
            m_randomGestures.Add(m_animatorGesturePetPatch);
            m_randomGestures.Add(m_animatorGestureSearching);
            m_randomGestures.Add(m_animatorGestureOpenArms);

            m_randomGesturesWeak.Add(m_animatorGesturePetPatch);
            m_randomGesturesWeak.Add(m_animatorGestureSearching);
        }

        public void StartGestureTime(bool isWeak)
        {
            if (!m_willExecuteGesture)
            {
                // The float overload of Random.Range can return either bound, so the delay falls
                // between 6 and 10 seconds by default.
                m_executeRandomGestureTime = Random.Range(m_minGestureTime, m_maxGestureTime);

                if (!isWeak)
                {
                    // The int overload excludes the maximum, so the index runs from 0 to Count-1.
                    int nextGesture = Random.Range(0, m_randomGestures.Count);
                    if (m_currentAnimatorTrigger == m_randomGestures[nextGesture])
                    {
                        // This avoids repeating the previous gesture. If the last gesture was
                        // PetPatch (index 1) and 1 is rolled, Searching at index 2 is used; a
                        // repeat at index 3 wraps to 0.
                        nextGesture = (nextGesture + 1) % m_randomGestures.Count;
                    }
                    m_currentAnimatorTrigger = m_randomGestures[nextGesture];
                }
                else
                {
                    int nextGesture = Random.Range(0, m_randomGesturesWeak.Count);
                    // The weak list has no repeat check, so the same gesture can play twice in a
                    // row.
                    m_currentAnimatorTrigger = m_randomGesturesWeak[nextGesture];
                }

                m_willExecuteGesture = true;
            }
        }

        public void ResetGestureTimer()
        {
            m_executeRandomGestureTime = 0.0f;
            m_willExecuteGesture = false;
        }

        void LateUpdate()
        {
            if (m_willExecuteGesture)
            {
                // Scaled frame time, so the countdown slows or pauses with Time.timeScale.
                m_executeRandomGestureTime -= Time.deltaTime;
                if (m_executeRandomGestureTime <= 0.0f)
                {
                    m_humanAnimator.SetTrigger(m_currentAnimatorTrigger);
                    ResetGestureTimer();
                }
            }
        }
    }
}
