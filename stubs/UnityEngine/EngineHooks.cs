// Stand-in for the Unity engine: the engine's own per-step work for physics, animation, navigation, scene
// loading and UI, hooked into the player loop (EngineLoop) when the stand-in assembly loads.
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

        private static void OnReset()
        {
            Physics.Clear();
            EventSystem.ClearAll();
            SceneManager.Reset();
            RenderSettings.Reset();
            UI.Graphic.ResetDefaultMaterial();
        }
    }
}
