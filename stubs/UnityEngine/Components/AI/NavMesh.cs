// Stand-in for UnityEngine.AI.NavMesh, NavMeshHit and NavMeshSurface (engine navigation; no mesh is built).
namespace UnityEngine.AI
{
    /// <summary>Navigation queries: every point counts as on the mesh.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Always finds the same point.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    /// <summary>Result of a navigation query.</summary>
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    /// <summary>Navigation surface; building is a no-op.</summary>
    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh()
        {
        }
    }
}
