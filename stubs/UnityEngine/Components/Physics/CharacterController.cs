// Stand-in for UnityEngine.CharacterController (engine 3D physics; moves without collisions).
namespace UnityEngine
{
    /// <summary>Moves its transform by the given motion; nothing blocks it.</summary>
    public class CharacterController : Collider
    {
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }

        /// <summary>Moves by speed over this frame's deltaTime (no gravity).</summary>
        public bool SimpleMove(Vector3 speed)
        {
            Move(speed * Time.deltaTime);
            return true;
        }
    }

    /// <summary>What a CharacterController.Move touched (always nothing here).</summary>
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }
}
