// Stand-in for UnityEngine.AI.NavMeshAgent (engine navigation; walks straight, no navmesh).
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks its transform in a straight line to the destination at its speed each frame (game
    /// time), stopping within stoppingDistance. Disabled, stopped or inactive agents stand still.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> moving = new List<NavMeshAgent>();
        private static bool hooked;
        private Vector3 destinationValue;
        private bool hasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        /// <summary>
        /// isOnNavMesh is always true in this stub, unlike Unity, where it is false for an agent
        /// not placed on a baked NavMesh.
        /// </summary>
        public bool isOnNavMesh => true;
        public Vector3 velocity { get; private set; }

        public Vector3 destination
        {
            get => hasPath ? destinationValue : transform.position;
            set
            {
                destinationValue = value;
                hasPath = true;
                if (!hooked)
                {
                    hooked = true;
                    StandIn.OnFrame += delegate { StepAll(); };
                }
                if (!moving.Contains(this))
                {
                    moving.Add(this);
                }
            }
        }

        private static void StepAll()
        {
            moving.RemoveAll(a => a == null);
            float dt = Time.deltaTime;
            foreach (NavMeshAgent agent in moving.ToArray())
            {
                agent.Step(dt);
            }
        }

        private void Step(float dt)
        {
            velocity = Vector3.zero;
            if (!hasPath || isStopped || !enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            Vector3 offset = destinationValue - transform.position;
            float distance = offset.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f)
            {
                return;
            }
            // The agent moves at full speed at once and halts exactly at stoppingDistance, unlike
            // Unity's agent, which accelerates and brakes.
            float step = Mathf.Min(speed * dt, distance - stoppingDistance);
            Vector3 direction = offset / distance;
            transform.position += direction * step;
            velocity = dt > 0f ? direction * (step / dt) : Vector3.zero;
        }
    }
}
