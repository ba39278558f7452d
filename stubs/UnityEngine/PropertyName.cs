// Stand-in for the Unity engine: UnityEngine.PropertyName (a name used as a key).
namespace UnityEngine
{
    public struct PropertyName
    {
        private readonly string m_Name;

        public override bool Equals(object other)
        {
            return other is PropertyName && ((PropertyName)other).m_Name == (m_Name ?? string.Empty);
        }

        public override int GetHashCode()
        {
            return (m_Name ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return m_Name ?? string.Empty;
        }
    }
}
