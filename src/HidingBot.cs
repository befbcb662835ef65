/*
 * Hider bot driven by a per-frame state machine: it heads to a random hiding spot from the game
 * manager's list and stays put there. It flees straight away from the seeker once within 3.5
 * units, then wanders again after getting more than 5 units away. SetDestinationWhenArrived gives
 * a target to the agent only after the current destination is reached. GetCaptured and GetRescued
 * move the bot to the jail and back, toggling its agent and collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class HidingBot : BotBase, IHidingPlayer
{
    [SerializeField] private HidingBotStates state = HidingBotStates.GoingForSpot;
    [SerializeField] private float wanderRadius = 3f;

    private bool hasHidingSpot;
    public Vector3 CaptureSpot { get; set; }
    new Collider collider;

    private const float MIN_PICKING_TARGET_DISTANCE = 0.1f;
    private const float MAX_FLEEING_DISTANCE = 5f;
    private const float MIN_FLEEING_DISTANCE = 3.5f;

    Transform _SeekerT => HSGameStateObserver._GameManager._Data._SeekerObj.transform;

    void OnValidate() {
        // Speeds at or below 0.1 are raised to 0.2 when edited in the Inspector.
        if(movementSpeed <= MIN_PICKING_TARGET_DISTANCE) movementSpeed = 0.2f;
    }

    protected override void Awake() {
        base.Awake();
        state = HidingBotStates.GoingForSpot;
        collider = GetComponentInChildren<Collider>();
    }

    protected override void StateMachine()
    {
        switch(state) {

            case HidingBotStates.Waiting:
                DetectSeeker();
                // A weight of 0.5 halves the wander offset, keeping the new point close to the
                // bot.
                target = GenerateRandomDestination(0.5f);
                break;

            case HidingBotStates.GoingForSpot:
                // Arrival within stopping distance plus 0.2 switches to Hiding and clears
                // hasHidingSpot, so a later return to GoingForSpot picks a new spot.
                if(Vector3.Distance(transform.position, agent.destination) <= agent.stoppingDistance + 0.2f) {
                    state = HidingBotStates.Hiding;
                    hasHidingSpot = false;
                } else {
                    SelectHidingSpot();
                }

                DetectSeeker();
                break;

            case HidingBotStates.Hiding:
                target = transform.position;
                DetectSeeker();
                break;

            case HidingBotStates.Fleeing:
                if(Vector3.Distance(transform.position, _SeekerT.position) > MAX_FLEEING_DISTANCE) {
                    state = HidingBotStates.Waiting;
                    return;
                }

                Vector3 dirToSeeker = transform.position - _SeekerT.position;
                // Steps twice the stopping distance directly away from the seeker; a stopping
                // distance of 0.5 puts the target 1 unit away.
                target = transform.position + dirToSeeker.normalized * agent.stoppingDistance * 2f;
                Debug.DrawLine(transform.position, transform.position + dirToSeeker.normalized);
                break;

            default: break;
        }

        SetDestinationWhenArrived(target);
    }
    
    private void DetectSeeker() {
        if(Vector3.Distance(transform.position, _SeekerT.position) >= MIN_FLEEING_DISTANCE) return;
        state = HidingBotStates.Fleeing;
        // Sets the destination directly, one unit away from the seeker, so the bot reacts this
        // frame instead of waiting to arrive.
        agent.destination = transform.position + (transform.position - _SeekerT.position).normalized;
    }

    private void SetDestinationWhenArrived(Vector3 destination) {      
        if(Vector3.Distance(transform.position, agent.destination) <= agent.stoppingDistance + 0.2f) agent.destination = destination;
    }
    
    private void SelectHidingSpot() {
        if(hasHidingSpot) return; // Break if already has a hiding spot;
        
        try {  
            List<Vector3> availableHideSpots = HSGameStateObserver._GameManager._Data.hidingSpots;

            // Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can be
            // chosen; an empty or null list throws and falls to the catch.
            target = availableHideSpots[Random.Range(0, availableHideSpots.Count)];

        } catch {
            target = GenerateRandomDestination();
        }
        agent.destination = target;
        // Set once a target has been chosen and the agent sent toward it.
        hasHidingSpot = true;
    }

    private Vector3 GenerateRandomDestination(float weightFactor = 1f)
    {
        if(agent == null) return transform.position;

        // Seeded from the clock ticks; it only flips each axis's sign, while Unity's Random
        // supplies the magnitudes.
        System.Random randomSeed = new((int)System.DateTime.Now.Ticks);

        // Calculate a random direction
        float x = Random.Range(agent.stoppingDistance + 0.2f, wanderRadius) * (randomSeed.Next(2) == 1 ? -1 : 1);
        float y = Random.Range(agent.stoppingDistance + 0.2f, wanderRadius) * (randomSeed.Next(2) == 1 ? -1 : 1);
        float z = Random.Range(agent.stoppingDistance + 0.2f, wanderRadius) * (randomSeed.Next(2) == 1 ? -1 : 1);

        // Each component lies between stoppingDistance+0.2 and wanderRadius; projecting onto the
        // bot's up plane drops the vertical part, then weightFactor scales the offset.
        return transform.position + Vector3.ProjectOnPlane(new Vector3(x, y, z), transform.up) * weightFactor;
    }

    public void GetCaptured(Transform jail) {
        agent.enabled = false;
        CaptureSpot = transform.position;
        collider.enabled = false;
        // Places the bot at a random point within 5 units of the jail, flattened onto the plane
        // facing jail.forward.
        transform.position = jail.position + Vector3.ProjectOnPlane(Random.insideUnitSphere * 5f, jail.forward);
    }

    public void GetRescued() {
        transform.position = CaptureSpot;
        collider.enabled = true;
        agent.enabled = true;
        state = HidingBotStates.GoingForSpot;
        hasHidingSpot = false;
        SelectHidingSpot();
    }

    private enum HidingBotStates : byte {
        None = 0,
        Waiting = 1,
        GoingForSpot = 2,
        Hiding = 3,
        Fleeing = 4
    }
}
