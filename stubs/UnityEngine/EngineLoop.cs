// Stand-in for the Unity engine: the player loop (Time, fixed steps, messages, coroutines, deferred destroys) and Instantiate's cloning.
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_Destroys = new List<Object>();
        private static readonly HashSet<Object> s_Destroying = new HashSet<Object>();

        internal static double s_Time;
        internal static double s_UnscaledTime;
        private static double s_FixedTime;

        internal static int CurrentSceneHandle;

        // Raised after each fixed step's FixedUpdate messages.
        internal static event Action AfterFixedStep;

        // Raised each frame after Update (and coroutines), before LateUpdate; the argument is deltaTime.
        internal static event Action<float> AfterUpdate;

        // Raised by Reset() once every object is gone.
        internal static event Action OnReset;

        public static void Frame(float deltaTime)
        {
            if (deltaTime < 0f)
                deltaTime = 0f;
            Time.frameCount++;
            s_UnscaledTime += deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime = (float)s_UnscaledTime;
            // Unity caps Time.deltaTime at Time.maximumDeltaTime; no cap applies here, so a 2 s
            // frame at time scale 1 gives a deltaTime of 2.
            float scaled = deltaTime * Time.timeScale;
            s_Time += scaled;
            Time.deltaTime = scaled;
            Time.time = (float)s_Time;

            RunStarts();

            double fixedStep = Time.fixedDeltaTime;
            // Without Unity's maximumDeltaTime limit, this runs every fixed step the scaled time
            // reaches; a 1 s frame with 0.02 s steps runs FixedUpdate 50 times in that one frame.
            while (fixedStep > 0 && s_FixedTime + fixedStep <= s_Time + 1e-7)
            {
                s_FixedTime += fixedStep;
                Time.fixedTime = (float)s_FixedTime;
                Time.deltaTime = (float)fixedStep;
                Time.time = (float)s_FixedTime;
                RunMessage("FixedUpdate");
                Action afterFixed = AfterFixedStep;
                if (afterFixed != null)
                    afterFixed();
                Time.deltaTime = scaled;
                Time.time = (float)s_Time;
            }

            RunStarts();
            RunMessage("Update");
            RunCoroutines(false);
            Action<float> afterUpdate = AfterUpdate;
            if (afterUpdate != null)
                afterUpdate(scaled);
            RunMessage("LateUpdate");
            RunCoroutines(true);
            RunDestroys();

            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        public static void Reset()
        {
            // Newest first, so the scene's objects end before the managers they reach in OnDestroy.
            foreach (GameObject go in GameObject.LiveGameObjects.Reverse())
            {
                if (!go.m_Destroyed && (object)go.transform.m_Parent == null)
                    DestroyNow(go);
            }
            foreach (GameObject go in GameObject.LiveGameObjects)
                DestroyNow(go);
            foreach (ScriptableObject so in ScriptableObject.LiveInstances())
                DestroyNow(so);
            GameObject.ForgetAll();
            ScriptableObject.ForgetAll();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Destroying.Clear();
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            Time.ResetClock();
            Application.ClearLogHandlers();
            CurrentSceneHandle = 0;
            Action onReset = OnReset;
            if (onReset != null)
                onReset();
        }

        // ---- messages ----

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    mb.CallMessage("Start", null, false);
                }
            }
        }

        private static void RunMessage(string methodName)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_Live && !mb.m_Destroyed)
                    mb.CallMessage(methodName, null, false);
            }
        }

        // ---- coroutines ----

        internal static void AddCoroutine(Coroutine coroutine)
        {
            s_Coroutines.Add(coroutine);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.IsReady(endOfFrame))
                    c.Step();
            }
        }

        // ---- creation and destruction ----

        // A new instance through the type's parameterless constructor (of any visibility); without one, an
        // uninitialized instance, as Unity's serializer makes.
        internal static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static Component CreateComponentInstance(Type type)
        {
            Component component = (Component)NewInstance(type);
            if (component is Behaviour)
                ((Behaviour)component).m_Enabled = true;
            if (type.Assembly != typeof(Object).Assembly)
                EngineCloner.FillSerializedDefaults(component, 0);
            return component;
        }

        internal static void ScheduleDestroy(Object obj)
        {
            s_Destroys.Add(obj);
        }

        private static void RunDestroys()
        {
            foreach (Object target in s_Destroys.ToArray())
            {
                s_Destroys.Remove(target);
                DestroyNow(target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed || s_Destroying.Contains(obj))
                return;
            s_Destroying.Add(obj);
            try
            {
                GameObject go = obj as GameObject;
                Component component = obj as Component;
                ScriptableObject so = obj as ScriptableObject;
                if ((object)go != null)
                    DestroyGameObject(go);
                else if ((object)component != null)
                    DestroyComponent(component);
                else if ((object)so != null)
                {
                    so.SendDestroyed();
                    so.m_Destroyed = true;
                    ScriptableObject.Forget(so);
                }
                else
                {
                    obj.m_Destroyed = true;
                }
            }
            finally
            {
                s_Destroying.Remove(obj);
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            MonoBehaviour mb = component as MonoBehaviour;
            if ((object)mb != null)
            {
                if (mb.m_Live)
                {
                    mb.m_Live = false;
                    mb.CallMessage("OnDisable", null, false);
                }
                mb.StopAllCoroutines();
                if (mb.m_Awoken)
                    mb.CallMessage("OnDestroy", null, false);
            }
            component.m_Destroyed = true;
            if ((object)component.m_GameObject != null)
                component.m_GameObject.RemoveComponent(component);
            component.OnEngineDestroy();
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = GameObject.Hierarchy(go);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.ComponentsSnapshot())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && mb.m_Live && !mb.m_Destroyed)
                    {
                        mb.m_Live = false;
                        mb.CallMessage("OnDisable", null, false);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.ComponentsSnapshot())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_Destroyed)
                        continue;
                    mb.StopAllCoroutines();
                    if (mb.m_Awoken)
                        mb.CallMessage("OnDestroy", null, false);
                }
            }
            Transform parent = go.transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.ComponentsSnapshot())
                {
                    if (!c.m_Destroyed)
                    {
                        c.m_Destroyed = true;
                        c.OnEngineDestroy();
                    }
                }
                GameObject.Forget(g);
            }
        }
    }

    // Instantiate's copy: GameObject hierarchies are copied with component fields that point inside
    // the original pointed at the copy; ScriptableObjects and other assets are copied member by member.
    internal static class EngineCloner
    {
        /// <summary>
        /// At this depth nested objects are shared with the original rather than copied, and
        /// defaults stop being filled; Unity's serializer goes ten levels deep.
        /// </summary>
        private const int MaxDepth = 7;

        private static readonly HashSet<Type> s_StopTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(object)
        };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 position, Quaternion rotation)
        {
            GameObject sourceGo = original as GameObject;
            if ((object)sourceGo == null && original is Component)
                sourceGo = ((Component)original).gameObject;
            if ((object)sourceGo == null)
                return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopySkeleton(sourceGo.transform, null, map, pairs);

            foreach (KeyValuePair<Component, Component> pair in pairs)
                CopyComponent(pair.Key, pair.Value, map);

            copy.name = sourceGo.name + "(Clone)";
            Transform t = copy.transform;
            if (setPose)
            {
                if ((object)parent != null)
                    t.SetParent(parent, false);
                t.rotation = rotation;
                t.position = position;
            }
            else if (worldSpace || (object)parent == null)
            {
                Transform source = sourceGo.transform;
                t.m_LocalPosition = source.position;
                t.m_LocalRotation = source.rotation;
                t.m_LocalScale = source.lossyScale;
                if ((object)parent != null)
                    t.SetParent(parent, true);
            }
            else
            {
                t.SetParent(parent, false);
            }

            if (copy.activeInHierarchy)
                GameObject.RefreshHierarchyState(copy);

            return (Object)map[original];
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = original.CloneShallow();
            copy.AssignNewInstanceID();
            copy.name = original.name + "(Clone)";
            ScriptableObject so = copy as ScriptableObject;
            if ((object)so != null)
            {
                so.Register();
                so.SendCreated();
            }
            return copy;
        }

        private static GameObject CopySkeleton(Transform source, Transform parentCopy, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject sourceGo = source.gameObject;
            GameObject go = new GameObject(sourceGo.name, source.GetType());
            go.tag = sourceGo.tag;
            go.layer = sourceGo.layer;
            go.m_ActiveSelf = sourceGo.m_ActiveSelf;
            map[sourceGo] = go;

            Transform t = go.transform;
            t.m_LocalPosition = source.m_LocalPosition;
            t.m_LocalRotation = source.m_LocalRotation;
            t.m_LocalScale = source.m_LocalScale;
            if ((object)parentCopy != null)
            {
                t.m_Parent = parentCopy;
                parentCopy.m_Children.Add(t);
            }
            map[source] = t;
            pairs.Add(new KeyValuePair<Component, Component>(source, t));

            foreach (Component c in sourceGo.ComponentsSnapshot())
            {
                if (c.m_Destroyed || c is Transform)
                    continue;
                Component componentCopy = EngineLoop.CreateComponentInstance(c.GetType());
                go.AttachComponent(componentCopy);
                map[c] = componentCopy;
                pairs.Add(new KeyValuePair<Component, Component>(c, componentCopy));
            }

            foreach (Transform child in source.m_Children.ToArray())
            {
                if (!child.m_Destroyed)
                    CopySkeleton(child, t, map, pairs);
            }
            return go;
        }

        private static void CopyComponent(Component source, Component target, Dictionary<object, object> map)
        {
            Behaviour sourceBehaviour = source as Behaviour;
            if ((object)sourceBehaviour != null)
                ((Behaviour)target).m_Enabled = sourceBehaviour.m_Enabled;
            CopyFields(source, target, map, 0);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = source.GetType(); t != null && !s_StopTypes.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsLiteral)
                        continue;
                    if (!engineType && !IsSerialized(field))
                        continue;
                    object value = field.GetValue(source);
                    field.SetValue(target, CopyValue(value, map, depth));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return null;
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                object mapped;
                // Each copy of an animator runs its own state behaviours, as in Unity.
                if (!map.TryGetValue(unityObject, out mapped) && unityObject is StateMachineBehaviour)
                    map[unityObject] = mapped = CloneAsset(unityObject);
                return mapped ?? value;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate || depth >= MaxDepth)
                return value;
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    copy.Add(entry.Key, CopyValue(entry.Value, map, depth + 1));
                return copy;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                    return value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type, list.Count);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (IsSerializableClass(type))
            {
                object copy = EngineLoop.NewInstance(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        // Components and scriptable objects stand for scene objects, prefabs and assets, which Unity deserializes:
        // a serialized string, array, list or [Serializable] class field is never null there.
        internal static void FillSerializedDefaults(object target, int depth)
        {
            for (Type t = target.GetType(); t != null && !s_StopTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsLiteral || !IsSerialized(field) || field.GetValue(target) != null)
                        continue;
                    Type type = field.FieldType;
                    if (type == typeof(string))
                        field.SetValue(target, string.Empty);
                    else if (type.IsArray)
                        field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                        field.SetValue(target, Activator.CreateInstance(type));
                    else if (IsSerializableClass(type) && depth < MaxDepth)
                    {
                        object value = EngineLoop.NewInstance(type);
                        FillSerializedDefaults(value, depth + 1);
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized)
                return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                return false;
            return IsSerializableType(field.FieldType, true);
        }

        private static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsPointer)
                return false;
            if (type.IsValueType)
                return !type.IsGenericType;
            if (type.IsArray)
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }
    }
}
