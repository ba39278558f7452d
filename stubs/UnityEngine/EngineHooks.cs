// Stand-in for the Unity engine: the engine's own per-step work for physics, animation, navigation, scene
// loading and UI, hooked into the player loop (EngineLoop) when the stand-in assembly loads.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineHooks
    {
        [ModuleInitializer]
        internal static void Install()
        {
            EngineLoop.AfterFixedStep += Physics.Simulate;
            EngineLoop.AfterUpdate += AfterUpdate;
            EngineLoop.OnReset += OnReset;
        }

        private static void AfterUpdate(float deltaTime)
        {
            NavMeshAgent.AdvanceAll(deltaTime);
            Animator.AdvanceAll(deltaTime);
            Animation.AdvanceAll(deltaTime);
            SceneManager.Advance();
        }

        // Every enabled T on an active object, found as the loop reaches it, for the engine's per-frame steps.
        internal static IEnumerable<T> EnabledOnActiveObjects<T>() where T : Behaviour
        {
            foreach (GameObject go in GameObject.LiveGameObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (T behaviour in go.GetComponents<T>())
                {
                    if (behaviour != null && behaviour.enabled)
                        yield return behaviour;
                }
            }
        }

        private static void OnReset()
        {
            Physics.Clear();
            EventSystem.ClearAll();
            SceneManager.Reset();
            RenderSettings.Reset();
        }
    }
}
