// Stand-in for the Unity engine: UnityEngine.AI.NavMesh (every point counts as on the mesh).
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Unity's built-in areas, then the game's own.
        private static readonly string[] s_AreaNames = { "Walkable", "Not Walkable", "Jump", "AvoidIfPossible" };

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.m_Position = sourcePosition;
            return true;
        }

        public static int GetAreaFromName(string areaName)
        {
            return System.Array.IndexOf(s_AreaNames, areaName);
        }

        // No mesh is baked, so the triangulation holds no triangles.
        public static NavMeshTriangulation CalculateTriangulation()
        {
            NavMeshTriangulation triangulation = new NavMeshTriangulation();
            triangulation.vertices = new Vector3[0];
            triangulation.indices = new int[0];
            return triangulation;
        }

        // Every agent type has Unity's default humanoid radius.
        public static NavMeshBuildSettings GetSettingsByID(int agentTypeID)
        {
            NavMeshBuildSettings settings = new NavMeshBuildSettings();
            settings.m_AgentRadius = 0.5f;
            return settings;
        }
    }
}
