// Stand-in for the Unity engine: UnityEngine.SceneManagement.SceneManager (scenes are names; their contents are
// whatever the host or the game creates while they are active).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<int, SceneRecord> s_Scenes = new Dictionary<int, SceneRecord>();
        private static readonly List<string> s_BuildScenes = new List<string>();
        private static readonly List<SceneOperation> s_Pending = new List<SceneOperation>();
        private static int s_ActiveHandle;
        private static int s_NextHandle;
        private const int InitialHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        // For a host or test: the scenes of the build, in build index order. The first is the scene the run starts in.
        public static void RegisterBuildScenes(params string[] sceneNames)
        {
            EnsureStarted();
            s_BuildScenes.Clear();
            s_BuildScenes.AddRange(sceneNames);
            SceneRecord first;
            if (s_BuildScenes.Count > 0 && s_Scenes.TryGetValue(s_ActiveHandle, out first) && first.Initial)
            {
                first.Name = s_BuildScenes[0];
            }
        }

        public static Scene GetActiveScene()
        {
            EnsureStarted();
            return new Scene(s_ActiveHandle);
        }

        // Done at the end of the frame's update, as Unity finishes a load before the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            EnsureStarted();
            if (!InBuild(sceneName))
            {
                return;
            }
            s_Pending.Add(new SceneOperation(new AsyncOperation(), sceneName, mode, -1));
        }

        // Completes on a later frame: progress reaches 0.9, then the scene is activated once allowSceneActivation is set.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            EnsureStarted();
            if (!InBuild(sceneName))
            {
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            s_Pending.Add(new SceneOperation(operation, sceneName, mode, Time.frameCount));
            return operation;
        }

        // Only the scenes of the build load, as in Unity: another name logs an error and nothing loads. With no build
        // registered (a test that makes its own scenes), every name loads.
        private static bool InBuild(string sceneName)
        {
            if (s_BuildScenes.Count == 0 || s_BuildScenes.Contains(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not in the build");
            return false;
        }

        internal static string NameOf(int handle)
        {
            SceneRecord record;
            return s_Scenes.TryGetValue(handle, out record) ? record.Name : null;
        }

        // Runs after each frame's update: moves the first waiting operation on when its frame has come.
        internal static void Advance()
        {
            EnsureStarted();
            while (s_Pending.Count > 0)
            {
                SceneOperation next = s_Pending[0];
                if (next.Frame >= 0 && Time.frameCount <= next.Frame)
                {
                    return;
                }
                next.Operation.progress = 0.9f;
                if (!next.Operation.allowSceneActivation)
                {
                    return;
                }
                s_Pending.RemoveAt(0);
                Load(next.Name, next.Mode);
                Finish(next.Operation);
            }
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_BuildScenes.Clear();
            s_Pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        private static void Finish(AsyncOperation operation)
        {
            operation.progress = 1f;
            operation.isDone = true;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneRecord record in new List<SceneRecord>(s_Scenes.Values))
                {
                    if (record.Loaded)
                    {
                        Unload(record.Handle);
                    }
                }
            }
            SceneRecord loaded = new SceneRecord(s_NextHandle++, sceneName, false);
            s_Scenes.Add(loaded.Handle, loaded);
            if (mode == LoadSceneMode.Single)
            {
                MakeActive(loaded.Handle);
            }
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(new Scene(loaded.Handle), mode);
            }
        }

        // Ends the scene's objects (not those kept with DontDestroyOnLoad) and raises sceneUnloaded.
        private static void Unload(int handle)
        {
            SceneRecord record;
            if (!s_Scenes.TryGetValue(handle, out record) || !record.Loaded)
            {
                return;
            }
            foreach (GameObject go in GameObject.LiveGameObjects)
            {
                if (InScene(go, handle) && !go.m_DontDestroyOnLoad && go.transform.parent == null && go != null)
                {
                    Object.DestroyImmediate(go);
                }
            }
            record.Loaded = false;
            UnityAction<Scene> handler = sceneUnloaded;
            if (handler != null)
            {
                handler(new Scene(handle));
            }
            if (handle == s_ActiveHandle)
            {
                foreach (SceneRecord other in s_Scenes.Values)
                {
                    if (other.Loaded)
                    {
                        MakeActive(other.Handle);
                        break;
                    }
                }
            }
        }

        private static void MakeActive(int handle)
        {
            if (handle == s_ActiveHandle)
            {
                return;
            }
            s_ActiveHandle = handle;
            EngineLoop.CurrentSceneHandle = handle;
        }

        // The scene the run starts in (handle 1) also holds the objects made before the SceneManager was first used,
        // which carry handle 0. Handle 0 itself names no scene, as in Unity.
        private static void EnsureStarted()
        {
            if (s_Scenes.Count > 0)
            {
                return;
            }
            SceneRecord first = new SceneRecord(InitialHandle, s_BuildScenes.Count > 0 ? s_BuildScenes[0] : string.Empty, true);
            s_Scenes.Add(first.Handle, first);
            s_ActiveHandle = first.Handle;
            s_NextHandle = first.Handle + 1;
            EngineLoop.CurrentSceneHandle = first.Handle;
        }

        private static bool InScene(GameObject go, int handle)
        {
            return go.m_SceneHandle == handle || (handle == InitialHandle && go.m_SceneHandle == 0);
        }

        private sealed class SceneRecord
        {
            public readonly int Handle;
            public readonly bool Initial;
            public string Name;
            public bool Loaded = true;

            public SceneRecord(int handle, string name, bool initial)
            {
                Handle = handle;
                Name = name;
                Initial = initial;
            }
        }

        private sealed class SceneOperation
        {
            public readonly AsyncOperation Operation;
            public readonly string Name;
            public readonly LoadSceneMode Mode;
            public readonly int Frame;

            public SceneOperation(AsyncOperation operation, string name, LoadSceneMode mode, int frame)
            {
                Operation = operation;
                Name = name;
                Mode = mode;
                Frame = frame;
            }
        }
    }
}
