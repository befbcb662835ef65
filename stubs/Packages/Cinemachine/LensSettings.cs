// Stand-in for Cinemachine.LensSettings (Cinemachine): the lens of a virtual camera.
namespace Cinemachine
{
    /// <summary>Lens values a virtual camera hands to the real camera.</summary>
    public struct LensSettings
    {
        public float FieldOfView;
    }
}
