/*
 * Static hub for screen transitions, backed by one library asset that holds the named profiles and
 * shared textures. StartTransition, IdleTransition and FinishTransition raise the ShouldStart,
 * ShouldIdle and ShouldFinish requests. TransitionHUD answers these and calls TransitionStarted,
 * TransitionIdled and TransitionFinished as each stage plays, and those raise the matching
 * notifications. Input is disabled when a transition starts and enabled again by FinishTransition
 * or its delayed form. Profile lookups go through the asset held by the TransitionHUD singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Sellaren.Dragon
{
    [CreateAssetMenu(menuName = "Dragon/Traversal/Transition Library")]
    public class TransitionLibrary : ScriptableObject
    {
        // Static Events
        public delegate void OnTransitionStatusEvent(TransitionProfile profile);
        /// <summary>
        /// These three are requests raised by the Start, Idle and Finish methods; the three below
        /// are notifications raised once each stage has played.
        /// </summary>
        public static OnTransitionStatusEvent OnTransitionShouldStart = null;
        public static OnTransitionStatusEvent OnTransitionShouldIdle = null;
        public static OnTransitionStatusEvent OnTransitionShouldFinish = null;
        public static OnTransitionStatusEvent OnTransitionStarted = null;
        public static OnTransitionStatusEvent OnTransitionIdle = null;
        public static OnTransitionStatusEvent OnTransitionFinished = null;

        // Serialized members
        [SerializeField]
        private List<TransitionProfile> m_profiles = null;

        [SerializeField]
        private Texture2D m_transitionTexture = null;

        [SerializeField]
        private Texture2D m_transitionMask = null;

        private const string PATH = "Transition Library";
        
        private static TransitionLibrary instance = null;

        /// <summary>
        /// Set by each StartTransition call that carries a profile; FRONTEND unless the caller
        /// passes another type.
        /// </summary>
        public static LoadingScreenType loadingScreenType;

        /// <summary>
        /// Fetched lazily from the TransitionHUD singleton and cached in a static field; returns
        /// null until a HUD has existed.
        /// </summary>
        private static TransitionLibrary Instance
        {
            get
            {
                if (instance == null)
                {
                    if (Singleton<TransitionHUD>.HasInstance)
                    {
                        instance = Singleton<TransitionHUD>.Instance.GetTransitionLibrary();
                    }
                }
                return instance;
            }
        }

        public Texture2D TransitionTexture
        {
            get { return m_transitionTexture; }
        }

        public Texture2D TransitionMask
        {
            get { return m_transitionMask; }
        }
        
        public static void StartTransition(TransitionProfile profile, LoadingScreenType loadingType = LoadingScreenType.FRONTEND)
        {
            // A null profile does nothing: input stays enabled and no event fires.
            if (profile != null)
            {
                loadingScreenType = loadingType;
                DragonGlobalAccessor.DragonInputManager.DisableInput();

                if (OnTransitionShouldStart != null)
                {
                    OnTransitionShouldStart(profile);
                }
            }
        }

        public static void IdleTransition(TransitionProfile profile)
        {
            if (OnTransitionShouldIdle != null)
            {
                OnTransitionShouldIdle(profile);
            }

            // A full garbage collection runs on every idle request, after the listeners have been
            // notified.
            System.GC.Collect();
        }

        public static void FinishTransition(TransitionProfile profile)
        {
            DragonGlobalAccessor.DragonInputManager.EnableInput();
            if (OnTransitionShouldFinish != null)
            {
                OnTransitionShouldFinish(profile);
            }
        }

		// Finishes the transition without re-enabling input.
		public static void FinishTransitionDontEnableControls(TransitionProfile profile)
		{
            if (OnTransitionShouldFinish != null)
                OnTransitionShouldFinish(profile);
        }

        public static void FinishTransitionDelayed(TransitionProfile profile, float delaySeconds)
        {
            // Without DragonGame nothing is scheduled. Otherwise the wait counts real time, so it
            // still elapses when Time.timeScale is zero, and then FinishTransition enables input
            // again.
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.StartCoroutine(DelayedFinish(profile, delaySeconds));
            }
        }

        public static void TransitionStarted(TransitionProfile profile)
        {
            if (OnTransitionStarted != null)
            {
                OnTransitionStarted(profile);
            }
        }

        public static void TransitionIdled(TransitionProfile profile)
        {
            if (OnTransitionIdle != null)
            {
                OnTransitionIdle(profile);
            }
        }

        public static void TransitionFinished(TransitionProfile profile)
        {
            if (OnTransitionFinished != null)
            {
                OnTransitionFinished(profile);
            }
        }

        public static TransitionProfile GetProfileAtIndex(int index)
        {
            // Out-of-range indices, negative ones included, return null instead of throwing.
            if (index >= 0 && index < Instance.m_profiles.Count)
            {
                return Instance.m_profiles[index];
            }
            return null;
        }

        public static string[] GetProfileIdentifiers()
        {
            // Identifiers come back in list order, so each array position matches
            // GetProfileAtIndex.
            string[] identifiers = new string[Instance.m_profiles.Count];
            for (int i = 0; i < Instance.m_profiles.Count; ++i)
            {
                identifiers[i] = Instance.m_profiles[i].Identifier;
            }
            return identifiers;
        }

        public static int GetProfileIndexFromIdentifier(string identifier)
        {
            for (int i = 0; i < Instance.m_profiles.Count; ++i)
            {
                // Uses exact string equality. With duplicate identifiers the first match wins, and
                // -1 means no match.
                if (Instance.m_profiles[i].Identifier == identifier)
                {
                    return i;
                }
            }
            return -1;
        }

        public static TransitionProfile GetProfileFromIdentifier(string identifier)
        {
            int index = GetProfileIndexFromIdentifier(identifier);
            if (index >= 0)
            {
                return Instance.m_profiles[index];
            }
            return null;
        }

        private static IEnumerator DelayedFinish(TransitionProfile profile, float delaySeconds)
        {
            yield return new WaitForSecondsRealtime(delaySeconds);
            FinishTransition(profile);
        }
    }
}
