// Stand-in for the Unity engine: UnityEngine.AI.NavMeshObstacle.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
    }
}
