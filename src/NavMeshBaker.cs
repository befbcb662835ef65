/*
 * Builds the navigation mesh of the required NavMeshSurface each time this component is enabled.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshSurface))]
public class NavMeshBaker : MonoBehaviour
{
    NavMeshSurface surface;

    void Awake()
    {
        surface = GetComponent<NavMeshSurface>();
    }

    void OnEnable()
    {
        surface.BuildNavMesh();
    }
}
