// Stand-in for UnityEngine.Collision / Collision2D (engine physics messages, built by the host).
namespace UnityEngine
{
    /// <summary>3D collision data that the host builds and sends with OnCollisionEnter.</summary>
    public class Collision
    {
        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>2D collision data that the host builds and sends with OnCollisionEnter2D.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
