// Stand-in for UnityEngine.Rendering.CommandBuffer and CameraEvent (engine render commands; never executed).
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>Records its commands in a list; nothing executes them.</summary>
    public class CommandBuffer
    {
        /// <summary>
        /// Commands are only recorded here as text, and nothing reads the list; in Unity, a buffer
        /// added to a camera has its commands run on the GPU at that camera event.
        /// </summary>
        private readonly List<string> commands = new List<string>();

        public string name { get; set; } = "";

        public void DrawRenderer(Renderer renderer, Material material) => commands.Add($"DrawRenderer {renderer.name} {material?.name}");

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) => commands.Add($"GetTemporaryRT {nameID} {width}x{height} {depthBuffer} {filter}");

        public void SetRenderTarget(RenderTargetIdentifier rt) => commands.Add($"SetRenderTarget {rt.NameID}");

        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) => commands.Add($"ClearRenderTarget {clearDepth} {clearColor} {backgroundColor}");
    }

    /// <summary>A render target named by a shader property id.</summary>
    public struct RenderTargetIdentifier
    {
        public RenderTargetIdentifier(int nameID)
        {
            NameID = nameID;
        }

        internal int NameID { get; }

        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
    }

    /// <summary>Points in a camera's rendering where command buffers run.</summary>
    public enum CameraEvent
    {
        BeforeDepthTexture = 0,
        AfterDepthTexture = 1,
        BeforeDepthNormalsTexture = 2,
        AfterDepthNormalsTexture = 3,
        BeforeGBuffer = 4,
        AfterGBuffer = 5,
        BeforeLighting = 6,
        AfterLighting = 7,
        BeforeFinalPass = 8,
        AfterFinalPass = 9,
        BeforeForwardOpaque = 10,
        AfterForwardOpaque = 11,
        BeforeImageEffectsOpaque = 12,
        AfterImageEffectsOpaque = 13,
        BeforeSkybox = 14,
        AfterSkybox = 15,
        BeforeForwardAlpha = 16,
        AfterForwardAlpha = 17,
        BeforeImageEffects = 18,
        AfterImageEffects = 19,
        AfterEverything = 20,
        BeforeReflections = 21,
        AfterReflections = 22
    }
}
