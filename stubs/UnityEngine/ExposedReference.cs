// Stand-in for the Unity engine: UnityEngine.ExposedReference<T> (a scene reference resolved through a table).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                bool valid;
                Object value = resolver.GetReferenceValue(exposedName, out valid);
                if (valid)
                {
                    return value as T;
                }
            }
            return defaultValue as T;
        }
    }
}
