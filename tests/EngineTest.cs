using System;
using System.IO;
using System.Reflection;
using Sellaren;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dragon.Tests
{
    /// <summary>
    /// Base of the tests that run the game's code on the engine stand-in: each test starts on a clean engine
    /// with its own data folder, and builds the objects a scene would hold.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath;

        protected EngineTest()
        {
            EngineLoop.Reset();
            ClearStaticEvents();
            Fabric.EventManager.PostedEvents.Clear();
            // Random draws (patrol points, chances) repeat from run to run.
            UnityEngine.Random.InitState(1);
            DataPath = Path.Combine(Path.GetTempPath(), "dragon-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("DRAGON_DATA", DataPath);
            // The storage reads the data folder once per process; each test has its own.
            typeof(Sellaren.StandaloneStorage).GetField("dataFolderPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DataPath);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            ClearStaticEvents();
            Environment.SetEnvironmentVariable("DRAGON_DATA", null);
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }

        /// <summary>
        /// The game's static events (airstrike, music, mixer, transition relays...) are joined by managers for the life of
        /// the process and outlive the engine reset: a fresh process has none.
        /// </summary>
        protected static void ClearStaticEvents()
        {
            foreach (Type type in typeof(Sellaren.Dragon.DragonGame).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters || type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        internal static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Frame(deltaTime);
            }
        }

        internal static bool RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                EngineLoop.Frame(deltaTime);
            }
            return done();
        }

        /// <summary>Presses the action's button for two frames, then releases it for two, as a player taps it.</summary>
        internal static void Press(Rewired.Controller controller, int action)
        {
            controller.Press(action);
            Run(2);
            controller.Release(action);
            Run(2);
        }

        /// <summary>A new game object holding a new component of type T, as a scene would.</summary>
        internal static T Make<T>(string name = null, bool active = true) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.SetActive(active);
            return go.AddComponent<T>();
        }

        /// <summary>A child object of parent holding new components of the given types, woken once they are all added.</summary>
        internal static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return Dragon.Host.BootScene.Child(parent, name, components);
        }

        /// <summary>A child object posting the Fabric event when triggered.</summary>
        internal static Sellaren.Dragon.PostFabricEvent Sound(GameObject parent, string eventName)
        {
            GameObject go = Child(parent, eventName);
            go.SetActive(false);
            Sellaren.Dragon.PostFabricEvent sound = go.AddComponent<Sellaren.Dragon.PostFabricEvent>();
            Set(sound, "m_event", eventName);
            go.SetActive(true);
            return sound;
        }

        /// <summary>A body that trigger volumes detect, as a hero's: a collider with a kinematic rigidbody.</summary>
        internal static GameObject Walker(Vector3 position)
        {
            var hero = new GameObject("Hero");
            hero.AddComponent<BoxCollider>();
            hero.AddComponent<Rigidbody>().isKinematic = true;
            hero.transform.position = position;
            return hero;
        }

        /// <summary>Makes the object a trigger volume of the given size that hands what enters it to the handler.</summary>
        internal static EventTrigger Volume(GameObject go, Vector3 size, TriggerEvent handler)
        {
            BoxCollider volume = go.AddComponent<BoxCollider>();
            volume.isTrigger = true;
            volume.size = size;
            EventTrigger trigger = go.AddComponent<EventTrigger>();
            trigger.handlers.Add(handler);
            return trigger;
        }

        /// <summary>Sets a serialized field (public or private, on the type or a base) as the inspector would.</summary>
        internal static void Set(object target, string field, object value)
        {
            Dragon.Host.BootScene.Set(target, field, value);
        }

        internal static TValue Get<TValue>(object target, string field)
        {
            return (TValue)Dragon.Host.BootScene.FindField(target.GetType(), field).GetValue(target);
        }
    }
}
