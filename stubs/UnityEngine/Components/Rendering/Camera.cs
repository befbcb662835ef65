// Stand-in for UnityEngine.Camera (engine camera; plain perspective/orthographic projection, nothing drawn).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its settings and converts between screen and world space with a plain projection
    /// looking down the transform's forward axis. The screen is the target texture, else Screen.
    /// </summary>
    public class Camera : Behaviour
    {
        private readonly Dictionary<CameraEvent, List<CommandBuffer>> buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.gameObject.activeInHierarchy && cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        /// <summary>Stand-in only: the command buffers added at an event, in order.</summary>
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) => buffers.TryGetValue(evt, out var list) ? list.ToArray() : new CommandBuffer[0];

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!buffers.TryGetValue(evt, out var list))
            {
                list = new List<CommandBuffer>();
                buffers[evt] = list;
            }
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (buffers.TryGetValue(evt, out var list))
            {
                list.Remove(buffer);
            }
        }

        /// <summary>Screen x/y in pixels, z as the distance along the view axis.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
            float ny = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
            HalfExtents(position.z, out float hw, out float hh);
            Transform t = transform;
            return t.position + t.forward * position.z + t.right * (nx * hw) + t.up * (ny * hh);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = position - t.position;
            float d = Vector3.Dot(local, t.forward);
            HalfExtents(d, out float hw, out float hh);
            float nx = hw != 0f ? Vector3.Dot(local, t.right) / hw : 0f;
            float ny = hh != 0f ? Vector3.Dot(local, t.up) / hh : 0f;
            return new Vector3((nx + 1f) / 2f * pixelWidth, (ny + 1f) / 2f * pixelHeight, d);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : (near - transform.position).normalized;
            return new Ray(near, direction);
        }

        /// <summary>Half the visible width and height at a distance along the view axis.</summary>
        private void HalfExtents(float distance, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * distance;
            halfWidth = halfHeight * aspect;
        }
    }
}
