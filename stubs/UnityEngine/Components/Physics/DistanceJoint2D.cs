// Stand-in for UnityEngine.DistanceJoint2D (engine 2D physics joint; not simulated).
namespace UnityEngine
{
    /// <summary>Joint keeping the body it connects to.</summary>
    public class DistanceJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }
}
