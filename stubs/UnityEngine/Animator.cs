// Stand-in for the Unity engine: UnityEngine.Animator (a parameter store with a current state per layer).
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly uint[] s_CrcTable = BuildCrcTable();

        private readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly List<Layer> m_Layers = new List<Layer>();
        private readonly List<BehaviourEntry> m_Behaviours = new List<BehaviourEntry>();
        private float m_Speed = 1f;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public int layerCount
        {
            get { return Layers.Count; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return m_Parameters.ToArray(); }
        }

        // No animation data drives the root, so it does not move by itself.
        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        public Quaternion deltaRotation
        {
            get { return Quaternion.identity; }
        }

        private List<Layer> Layers
        {
            get
            {
                if (m_Layers.Count == 0)
                {
                    m_Layers.Add(new Layer("Base Layer"));
                }
                return m_Layers;
            }
        }

        // Unity's hash of a name (CRC-32 of its characters).
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? string.Empty)
            {
                crc = s_CrcTable[(crc ^ (byte)ch) & 0xFF] ^ (crc >> 8);
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        // For a host or test: declares a parameter, as the controller asset would.
        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            if (FindParameter(StringToHash(name)) == null)
            {
                AnimatorControllerParameter parameter = new AnimatorControllerParameter();
                parameter.m_Name = name;
                parameter.m_Type = type;
                m_Parameters.Add(parameter);
            }
        }

        // For a host or test: declares a state of a layer with its length in seconds. The first state of a layer
        // is where the layer starts.
        public void AddState(string stateName, float length = 1f, int layer = 0)
        {
            Layer l = Layers[layer];
            State state = new State(stateName, l.Name, length);
            l.States.Insert(l.Declared, state);
            l.Declared++;
            if (!l.Played && l.Declared == 1)
            {
                l.Current = state;
            }
        }

        // For a host or test: attaches a behaviour to a state (or to the whole controller when stateName is null).
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null, int layer = 0)
        {
            m_Behaviours.Add(new BehaviourEntry(behaviour, stateName == null ? 0 : StringToHash(stateName), stateName == null, layer));
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> result = new List<T>();
            foreach (BehaviourEntry entry in m_Behaviours)
            {
                T behaviour = entry.Behaviour as T;
                if (behaviour != null)
                {
                    result.Add(behaviour);
                }
            }
            return result.ToArray();
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] behaviours = GetBehaviours<T>();
            return behaviours.Length > 0 ? behaviours[0] : null;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        /// <summary>
        /// Unlike Unity, which logs a warning when no parameter has this hash, this stub stores the
        /// value under any id, declared or not, and bools and triggers share one store.
        /// </summary>
        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return m_Bools.TryGetValue(id, out value) && value;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        // No transitions consume triggers here, so a trigger stays set until it is reset.
        public void SetTrigger(int id)
        {
            m_Bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            m_Bools[id] = false;
        }

        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        public float GetFloat(int id)
        {
            float value;
            return m_Floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(int id, int value)
        {
            m_Ints[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return m_Ints.TryGetValue(id, out value) ? value : 0;
        }

        public int GetLayerIndex(string layerName)
        {
            for (int i = 0; i < Layers.Count; i++)
            {
                if (Layers[i].Name == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        // Takes effect on the next update, as in Unity. A hash of 0 means the layer's current state; a time of
        // negative infinity keeps the time when the state is already playing and starts at 0 otherwise.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = layer < 0 ? FindLayerOf(stateNameHash) : layer;
            if (index < 0 || index >= Layers.Count)
            {
                return;
            }
            Layer l = Layers[index];
            State target = stateNameHash == 0 ? l.Current : l.Find(stateNameHash);
            if (target == null)
            {
                // A hash that names no declared state makes a new one-second state here, where
                // Unity logs that the state could not be found and leaves the layer as it is.
                target = new State(stateNameHash);
                l.States.Add(target);
            }
            l.Pending = target;
            l.PendingTime = normalizedTime;
            l.Played = true;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        // Back to the starting state of every layer with every parameter at its default, as after the controller was bound.
        public void Rebind()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            foreach (Layer l in Layers)
            {
                l.Current = l.Declared > 0 ? l.States[0] : null;
                l.Pending = null;
                l.Time = 0f;
                l.Played = false;
                l.Entered = false;
            }
        }

        // The stand-in records nothing, so there is no playback mode to leave.
        public void StopPlayback()
        {
        }

        /// <summary>
        /// Always false in this stub, since states change only by Play and never blend; Unity
        /// returns true while a transition between states runs.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Layers[layerIndex].Info();
        }

        // States carry no clips in the stand-in.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        // Applies pending state changes, advances each layer's time and calls the state behaviours.
        public void Update(float deltaTime)
        {
            // State changes here come only from Play; parameters and triggers never fire
            // transitions, which Unity's controller evaluates on each update.
            for (int i = 0; i < Layers.Count; i++)
            {
                Layer l = Layers[i];
                if (!l.Entered)
                {
                    l.Entered = true;
                    if (l.Pending != null)
                    {
                        l.Current = null;
                    }
                    else if (l.Current != null)
                    {
                        Enter(l, i);
                    }
                }
                if (l.Pending != null)
                {
                    State next = l.Pending;
                    float time = l.PendingTime;
                    l.Pending = null;
                    bool same = next == l.Current;
                    if (!same)
                    {
                        if (l.Current != null)
                        {
                            AnimatorStateInfo exitInfo = l.Info();
                            foreach (StateMachineBehaviour b in BehavioursOf(l.Current, i))
                            {
                                b.OnStateExit(this, exitInfo, i);
                                b.OnStateExit(this, exitInfo, i, default(AnimatorControllerPlayable));
                            }
                        }
                        l.Current = next;
                        l.Time = float.IsNegativeInfinity(time) ? 0f : time;
                        Enter(l, i);
                    }
                    else if (!float.IsNegativeInfinity(time))
                    {
                        l.Time = time;
                    }
                }
                if (l.Current == null)
                {
                    continue;
                }
                l.Time += deltaTime * m_Speed / Mathf.Max(l.Current.Length, 1e-4f);
                AnimatorStateInfo info = l.Info();
                foreach (StateMachineBehaviour b in BehavioursOf(l.Current, i))
                {
                    b.OnStateUpdate(this, info, i);
                    b.OnStateMove(this, info, i);
                }
            }
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animator animator in EngineHooks.EnabledOnActiveObjects<Animator>())
            {
                animator.Update(deltaTime);
            }
        }

        private void Enter(Layer l, int index)
        {
            AnimatorStateInfo info = l.Info();
            foreach (StateMachineBehaviour b in BehavioursOf(l.Current, index))
            {
                b.OnStateEnter(this, info, index);
                b.OnStateEnter(this, info, index, default(AnimatorControllerPlayable));
            }
        }

        private List<StateMachineBehaviour> BehavioursOf(State state, int layer)
        {
            List<StateMachineBehaviour> result = new List<StateMachineBehaviour>();
            foreach (BehaviourEntry entry in m_Behaviours)
            {
                if (entry.Layer == layer && (entry.AllStates || entry.StateHash == state.ShortHash) && entry.Behaviour != null)
                {
                    result.Add(entry.Behaviour);
                }
            }
            return result;
        }

        private int FindLayerOf(int hash)
        {
            for (int i = 0; i < Layers.Count; i++)
            {
                if (Layers[i].Find(hash) != null)
                {
                    return i;
                }
            }
            return 0;
        }

        private AnimatorControllerParameter FindParameter(int hash)
        {
            foreach (AnimatorControllerParameter p in m_Parameters)
            {
                if (p.nameHash == hash)
                {
                    return p;
                }
            }
            return null;
        }

        private static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private sealed class State
        {
            public readonly int ShortHash;
            public readonly int FullPathHash;
            public readonly float Length;

            public State(string name, string layerName, float length)
            {
                ShortHash = StringToHash(name);
                FullPathHash = StringToHash(layerName + "." + name);
                Length = length;
            }

            // A state known only by the hash it was played with.
            public State(int hash)
            {
                ShortHash = hash;
                FullPathHash = hash;
                Length = 1f;
            }
        }

        [System.Serializable]
        private sealed class Layer
        {
            public readonly string Name;
            public readonly List<State> States = new List<State>();
            public State Current;
            public State Pending;
            public float PendingTime;
            public float Time;
            public bool Played;
            public bool Entered;
            public int Declared;

            public Layer(string name)
            {
                Name = name;
            }

            public State Find(int hash)
            {
                foreach (State s in States)
                {
                    if (s.ShortHash == hash || s.FullPathHash == hash)
                    {
                        return s;
                    }
                }
                return null;
            }

            public AnimatorStateInfo Info()
            {
                AnimatorStateInfo info = new AnimatorStateInfo();
                if (Current != null)
                {
                    info.m_Name = Current.ShortHash;
                    info.m_FullPath = Current.FullPathHash;
                    info.m_Length = Current.Length;
                    info.m_NormalizedTime = Time;
                }
                return info;
            }
        }

        [System.Serializable]
        private sealed class BehaviourEntry
        {
            public readonly StateMachineBehaviour Behaviour;
            public readonly int StateHash;
            public readonly bool AllStates;
            public readonly int Layer;

            public BehaviourEntry(StateMachineBehaviour behaviour, int stateHash, bool allStates, int layer)
            {
                Behaviour = behaviour;
                StateHash = stateHash;
                AllStates = allStates;
                Layer = layer;
            }
        }
    }
}
