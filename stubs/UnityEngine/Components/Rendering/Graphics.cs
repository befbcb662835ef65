// Stand-in for UnityEngine.Graphics, Gizmos and GeometryUtility (engine drawing helpers).
namespace UnityEngine
{
    /// <summary>GPU copies and blits: nothing is drawn, so these do nothing.</summary>
    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>Editor gizmos: keeps the colour, draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>Frustum planes of a camera, pointing inwards.</summary>
    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near, far planes of the camera's view volume.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 pos = t.position;
            Vector3 f = t.forward;
            Vector3 r = t.right;
            Vector3 u = t.up;
            Plane[] planes = new Plane[6];
            if (camera.orthographic)
            {
                float hh = camera.orthographicSize;
                float hw = hh * camera.aspect;
                planes[0] = new Plane(r, pos - r * hw);
                planes[1] = new Plane(-r, pos + r * hw);
                planes[2] = new Plane(u, pos - u * hh);
                planes[3] = new Plane(-u, pos + u * hh);
            }
            else
            {
                float tanH = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2f);
                float tanW = tanH * camera.aspect;
                planes[0] = new Plane(Vector3.Cross(u, f - r * tanW).normalized, pos);
                planes[1] = new Plane(Vector3.Cross(f + r * tanW, u).normalized, pos);
                planes[2] = new Plane(Vector3.Cross(f - u * tanH, r).normalized, pos);
                planes[3] = new Plane(Vector3.Cross(r, f + u * tanH).normalized, pos);
            }
            planes[4] = new Plane(f, pos + f * camera.nearClipPlane);
            planes[5] = new Plane(-f, pos + f * camera.farClipPlane);
            return planes;
        }
    }
}
