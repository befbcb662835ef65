// Stand-in helper for the engine's physics step: moves bodies by their velocity each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the bodies that were given a velocity and steps them on StandIn.OnFrame.</summary>
    internal static class PhysicsTicker
    {
        private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        private static bool hooked;

        internal static void Track(Rigidbody2D body)
        {
            if (!hooked)
            {
                hooked = true;
                StandIn.OnFrame += delegate { Step(); };
            }
            if (!bodies.Contains(body))
            {
                bodies.Add(body);
            }
        }

        private static void Step()
        {
            float dt = Time.deltaTime;
            bodies.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in bodies.ToArray())
            {
                if (body.gameObject.activeInHierarchy)
                {
                    body.Step(dt);
                }
            }
        }
    }
}
