/*
 * Serializable pairing of a color with a texture, with no behavior of its own.
 */
using UnityEngine;

namespace Personalization
{
    [System.Serializable]
    public class Layout
    {
        public Color color;
        public Texture texture;
    }
}
