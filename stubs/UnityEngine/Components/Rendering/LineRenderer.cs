// Stand-in for UnityEngine.LineRenderer (engine line rendering component).
using System;

namespace UnityEngine
{
    /// <summary>Keeps its points and colours.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        /// <summary>Resizing keeps the existing points; new points are zero.</summary>
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        public Vector3 GetPosition(int index) => positions[index];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        /// <summary>Writes the line's points into the mesh as its vertices (no triangles).</summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.vertices = (Vector3[])positions.Clone();
        }
    }
}
