// Stand-in for UnityEngine.Rigidbody2D (engine 2D physics; velocity moves the transform, nothing else).
namespace UnityEngine
{
    /// <summary>
    /// 2D body keeping its state. A simulated, non-static body moves by velocity*dt each frame
    /// (frozen axes excepted); there is no gravity, mass response or collision.
    /// </summary>
    public class Rigidbody2D : Component
    {
        private Vector2 velocityValue;

        public Vector2 velocity
        {
            get => velocityValue;
            set
            {
                velocityValue = value;
                PhysicsTicker.Track(this);
            }
        }

        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints { get; set; }

        /// <summary>An impulse changes velocity by force/mass; a force by force/mass over one frame.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            float scale = mode == ForceMode2D.Impulse ? 1f / mass : Time.deltaTime / mass;
            velocity = velocity + force * scale;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            angularVelocity += mode == ForceMode2D.Impulse ? torque / mass : torque * Time.deltaTime / mass;
        }

        internal void Step(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static || velocityValue == Vector2.zero)
            {
                return;
            }
            Vector2 step = velocityValue * dt;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                step.x = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                step.y = 0f;
            }
            transform.position += new Vector3(step.x, step.y, 0f);
        }
    }

    /// <summary>How AddForce/AddTorque apply on a Rigidbody2D.</summary>
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>Rigidbody2D body type.</summary>
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    /// <summary>Frozen axes of a Rigidbody2D.</summary>
    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }
}
