// Stand-in for UnityEngine.Renderer (engine rendering component; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its materials, sorting order and property blocks. As in the engine, reading
    /// material/materials gives this renderer its own copies of the shared materials.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private bool instanced;
        private readonly Dictionary<int, Dictionary<int, object>> blocks = new Dictionary<int, Dictionary<int, object>>();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set
            {
                shared = value != null ? (Material[])value.Clone() : new Material[0];
                instanced = false;
            }
        }

        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return sharedMaterials;
            }
            set
            {
                sharedMaterials = value;
                instanced = true;
            }
        }

        /// <summary>World bounds: the transform position +/- lossyScale/2 unless a subclass knows better.</summary>
        public virtual Bounds bounds
        {
            get
            {
                // Unity takes world bounds from the drawn geometry, such as the mesh or sprite;
                // this stub uses the transform position with the absolute lossyScale as size, so a
                // scale of (2, -4, 1) gives a 2x4x1 box whatever is drawn.
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => GetPropertyBlock(properties, -1);

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            properties.CopyFrom(blocks.TryGetValue(materialIndex, out var values) ? values : new Dictionary<int, object>());
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            blocks[materialIndex] = new Dictionary<int, object>(properties.Values);
        }

        private void Instance()
        {
            if (instanced)
            {
                return;
            }
            instanced = true;
            for (int i = 0; i < shared.Length; i++)
            {
                if (shared[i] != null)
                {
                    Material copy = new Material(shared[i]);
                    copy.name = shared[i].name + " (Instance)";
                    shared[i] = copy;
                }
            }
        }
    }

    /// <summary>Renderer of a MeshFilter's mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Renderer of a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>Holds the mesh a MeshRenderer draws.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }
}
