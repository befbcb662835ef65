/*
 * Base entry with obtained and show flags, a sprite and a material; subclasses override name and
 * Pitem to expose their own wrapped asset, while the base versions return an empty name and null.
 */
using UnityEngine;

namespace Personalization
{
    [System.Serializable]
    public class Item
    {
        public bool obtained;
        public Sprite sprite;
        public Material material;
        public bool show;
        public virtual string name
        {
            get
            {
                return "";
            }
        }
        public virtual Object Pitem
        {
            get
            {
                return null;
            }
        }
    }
}
