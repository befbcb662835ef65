// Stand-in for UnityEngine.RenderTexture (engine render target; nothing is drawn into it).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A render target keeping its size, depth and format.</summary>
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> temporaries = new List<RenderTexture>();

        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            // A new texture is made on each call; Unity hands back a pooled one with matching
            // settings when one is free.
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            temporaries.Add(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            temp.Release();
            temporaries.Remove(temp);
        }
    }

    /// <summary>Pixel formats of a RenderTexture.</summary>
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11
    }
}
