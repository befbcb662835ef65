// Stand-in for UnityEngine.Mesh (engine geometry asset).
namespace UnityEngine
{
    /// <summary>Mesh keeping its vertices; bounds follow the vertices.</summary>
    public class Mesh : Object
    {
        /// <summary>
        /// The property hands out and stores the array itself; Unity copies it on both read and
        /// assign, so editing a returned array's elements changes the mesh only in this stub.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
        }
    }
}
