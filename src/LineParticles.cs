/*
 * Makes a particle system emit along this object's line. Awake gives the target's shape a new
 * mesh, and Update bakes the line into that mesh every frame. With no target set, no mesh is made
 * and Update does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem targetSystem;

    private LineRenderer line;
    private Mesh m;
    private void Awake()
    {
        line = GetComponent<LineRenderer>();
        if (targetSystem == null) return;
        var shape = targetSystem.shape;
        m = new Mesh();
        shape.mesh = m;
    }

    private void Update()
    {
        if (m == null) return;
        line.BakeMesh(m);
    }
}
