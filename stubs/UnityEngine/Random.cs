// Stand-in for the Unity engine: UnityEngine.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        /// <summary>
        /// Draws come from System.Random, which never yields 1, so value and the float Range never
        /// reach their upper bound, which Unity's do include.
        /// </summary>
        public static float value
        {
            get { return (float)s_Random.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return s_Random.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, Mathf.PI * 2f);
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
        }
    }
}
