/*
 * Switches the shader on a UI RawImage's material between a normal shader and an "occluded" or
 * "occluder" shader, and moves the image and its parent canvas to match. SetShader is the single
 * entry point. It first makes sure the image has its own material copy, then uses the current
 * shader as a state flag. It only enters from the normal shader and only exits from the shader
 * matching the requested type, so repeated calls in the same direction change nothing after the
 * first. A small serializable pair of materials is also declared here.
 */
using System.Collections.Generic;
using UnityEngine;
using Attributes;
using UnityEngine.UI;

namespace MaterialSwapper
{
    public class CharacterMaterialSwapper : MonoBehaviourSingleton<CharacterMaterialSwapper>
    {
        [SerializeField]
        private string compareTag;
        [SerializeField]
        private Shader normal; 

        [Title("On Enter")]
        [SerializeField]
        private int enterOrderInLayer;
        [SerializeField]
        private float enterHeightOccluded;
        [SerializeField]
        private float enterHeightOccludder;
        [SerializeField]
        private Shader occluded;

        
        [Title("On Exit")]
        [SerializeField]
        private int exitOrderInLayer;
        [SerializeField]
        private float exitHeight;
        [SerializeField]
        private Shader occluder;

        protected override bool Persistent => false;

        /// <summary>
        /// Holds every material copy this component created; membership means the material already
        /// belongs to a single image and must not be copied again.
        /// </summary>
        private readonly HashSet<Material> ownMaterials = new HashSet<Material>();

        /// <summary>
        /// Example: image shows shared material M, which is not in the set, so copy M' is assigned
        /// and added. On the next call r.material returns M', which is found, so M' is returned
        /// unchanged.
        /// </summary>
        private Material GetOwnMaterial(RawImage r)
        {
            if (!ownMaterials.Contains(r.material))
            {
                r.material = new Material(r.material);
                ownMaterials.Add(r.material);
            }
            return r.material;
        }

        public void SetShader(RawImage r, bool inout, EOcclusionType type)
        {
            // Reading RawImage.material gives back the shared material unless an instance was
            // assigned, so each image is given its own copy before its shader is changed.
            Material mat = GetOwnMaterial(r);
            // An EOcclusionType value other than Occluded or Occluder falls through both branches
            // and leaves the image untouched.
            if (type == EOcclusionType.Occluded)
            {
                // Enter applies only while the shader is still normal, so an image already
                // switched ignores further enter calls with the same type.
                if (inout && mat.shader == normal)
                {
                    r.material.shader = occluded;
                    // Only the world-space y changes; x and z are kept, and the occluded and
                    // occluder cases use separate enter heights.
                    r.transform.position = new Vector3(r.transform.position.x, enterHeightOccluded, r.transform.position.z);
                    // The sorting order is written only when the immediate parent carries a
                    // Canvas; otherwise just the shader and height change.
                    if (r.transform.parent.TryGetComponent(out Canvas canvas))
                    {
                        canvas.sortingOrder = enterOrderInLayer;
                    }
                }

                // Exit must match the shader set on enter, so exiting as Occluded does nothing to
                // an image currently using the occluder shader.
                if (!inout && mat.shader == occluded)
                {
                    r.material.shader = normal;
                    // Both occlusion types share the same exit height and exit sorting order.
                    r.transform.position = new Vector3(r.transform.position.x, exitHeight, r.transform.position.z);
                    if (r.transform.parent.TryGetComponent(out Canvas canvas))
                    {
                        canvas.sortingOrder = exitOrderInLayer;
                    }
                }
            }

            else if (type == EOcclusionType.Occluder)
            {
                if (inout && mat.shader == normal)
                {
                    r.material.shader = occluder;
                    r.transform.position = new Vector3(r.transform.position.x, enterHeightOccludder, r.transform.position.z);
                    if (r.transform.parent.TryGetComponent(out Canvas canvas))
                    {
                        canvas.sortingOrder = enterOrderInLayer;
                    }
                }

                if (!inout && mat.shader == occluder)
                {
                    r.material.shader = normal;
                    r.transform.position = new Vector3(r.transform.position.x, exitHeight, r.transform.position.z);
                    if (r.transform.parent.TryGetComponent(out Canvas canvas))
                    {
                        canvas.sortingOrder = exitOrderInLayer;
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class MaterialMaterialPair
    {
        /// <summary>
        /// Two material references with no further behaviour in this class.
        /// </summary>
        public Material a, b;

        public MaterialMaterialPair(Material a, Material b)
        {
            this.a = a;
            this.b = b;
        }
    }
}
