/*
 * Base for bots that move on a NavMesh: Awake caches the agent, applies the speed and sets the
 * target to the spawn position, then Update runs the subclass's StateMachine every frame.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public abstract class BotBase : MonoBehaviour
{
    [SerializeField, Range(1, 5)] protected float movementSpeed = 6.5f;
    protected NavMeshAgent agent;
    protected Vector3 target;

    protected abstract void StateMachine();

    protected virtual void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.speed = movementSpeed;
        target = transform.position;
    }

    /// <summary>
    /// Pauses movement without clearing the agent's current destination.
    /// </summary>
    public virtual void Deactivate() {
        agent.isStopped = true;
    }

    public virtual void Activate() {
        agent.isStopped = false;
    }

    void Update()
    {
        StateMachine();
    }
}
