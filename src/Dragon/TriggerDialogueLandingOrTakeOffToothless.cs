/*
 * Plays the landing or take-off state on two dialogue participants' animators from the start, then
 * drives both by hand each frame so they stay in step although their clip lengths differ.
 * Completion of this yieldable event is signalled once the Hiccup duration has elapsed.
 */
using UnityEngine;
using System.Collections;

namespace Sellaren.Dragon
{
	public class TriggerDialogueLandingOrTakeOffToothless : YieldableEvent
    {
        [SerializeField]
        private bool m_isLanding = true;

        private float m_syncTime = 0;
        /// <summary>
        /// Clip lengths in seconds used to turn elapsed time into normalised animator time; only
        /// landing has a separate Toothless length, while take-off uses one length for both.
        /// </summary>
        private float m_landingAnimationTimeToothless = 5.967f;
        private float m_landingAnimationTime = 5.4f;
        private float m_takeOffAnimationTime = 4.2f;
        private float m_maxTimeHiccup;
        private float m_maxTimeToothless;

        private Animator m_toothlessAnim;
        private Animator m_hiccupAnim;
        private int m_animLandingStateID = Animator.StringToHash("Landing");
        private int m_animTakeOffStateID = Animator.StringToHash("TakeOff");
        private int m_animCurrentStateID;


        public override void Trigger(Collider collider, GameObject sender)
        {
            DialogueParticipant hiccup = DialogueCharacterLibrary.GetDialogueParticipant("Hiccup");
            DialogueParticipant toothless = DialogueCharacterLibrary.GetDialogueParticipant("Toothless");

            m_toothlessAnim = toothless.GetComponent<Animator>();
            m_hiccupAnim = hiccup.GetComponent<Animator>();

            m_syncTime = 0;
            if (m_isLanding)
            {
                m_maxTimeHiccup = m_landingAnimationTime;
                m_maxTimeToothless = m_landingAnimationTimeToothless;
                m_animCurrentStateID = m_animLandingStateID;
            }
            else
            {
                m_maxTimeHiccup = m_takeOffAnimationTime;
                m_maxTimeToothless = m_takeOffAnimationTime;
                m_animCurrentStateID = m_animTakeOffStateID;
            }

            if (m_toothlessAnim && m_hiccupAnim)
            {
                m_toothlessAnim.Play(m_animCurrentStateID, 0, 0);
                m_hiccupAnim.Play(m_animCurrentStateID, 0, 0);

                // Update(0) applies the restarted state at once, before the coroutine's first
                // frame.
                m_toothlessAnim.Update(0);
                m_hiccupAnim.Update(0);

                DragonGlobalAccessor.DragonGame.StartCoroutine(SyncAnimations(this));
            }
            else
            {
                Debug.LogError("TriggerDialogueLandingOrTakeOffToothless failed, no animators");
            }
            
        }
        /// <summary>
        /// Each frame both animators are set to elapsed time divided by their own length: at 2.7 s
        /// of a landing, Hiccup is at 2.7/5.4 = 0.5 and Toothless at 2.7/5.967 ≈ 0.45; the loop
        /// ends on Hiccup's length, leaving Toothless near 0.905. Unscaled time keeps this running
        /// whatever the time scale.
        /// </summary>
        private IEnumerator SyncAnimations(TriggerDialogueLandingOrTakeOffToothless trigger)
        {
                while (m_syncTime < m_maxTimeHiccup)
                {
                    float animTimeHiccup = m_syncTime / m_maxTimeHiccup;
                    float animTimeToothless = m_syncTime / m_maxTimeToothless;
                    m_toothlessAnim.Play(m_animCurrentStateID, 0, animTimeToothless);
                    m_hiccupAnim.Play(m_animCurrentStateID, 0, animTimeHiccup);
                    float deltaTime = Time.unscaledDeltaTime;
                    m_syncTime += deltaTime;

                    yield return null;
                }
            


            Complete(trigger);
            yield break;
        }
    }
}
