/*
 * Seeker bot with its own state machine. It starts deactivated in Waiting, and Activate switches
 * it to Searching, where it wanders to random points or, with probability experience each frame,
 * to a random hiding spot. An overlap sphere on the Hiding layer finds the nearest hider and
 * starts a chase. Once close enough, the bot catches, reports the hider's name to the game manager
 * and resumes searching. Each frame ends by sending the target to the agent when it is on the
 * NavMesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeekingBot : BotBase
{
    [SerializeField, Range(0f, 1f)] private float experience = 0.2f; // The probability that the bot will select a hiding spot versus a random direction
    [SerializeField] private SeekerBotStates state;
    [SerializeField] private LayerMask detectionMask;
    
    [Header("Detection cone")]
    [SerializeField] private float radius = 3f;
    [SerializeField] private float angle;
    [SerializeField] private int numSeg;

    private const float BOREDOM_PROBABILITY = 0.01f;
    private const float CATCH_DISTANCE = 0.35f;
    private const string HIDING_MASK = "Hiding";
    
    Transform hidingTarget;

    enum SeekerBotStates : byte
    {
        Waiting = 0,
        Searching = 1,
        Chasing = 2,
        Catching = 3
    }

    protected override void Awake() {
        base.Awake();
        // Replaces any Inspector value with the Hiding layer.
        detectionMask = LayerMask.GetMask(HIDING_MASK);
        // The bot starts stopped; Activate must be called before it searches.
        Deactivate();
    }

    void OnValidate() {
        if(numSeg < 2) numSeg = 2;
    }
    
    protected override void StateMachine() {
        switch(state) {

            case SeekerBotStates.Waiting: 
                target = transform.position;
                break;

            case SeekerBotStates.Searching:
                // Rolled every frame, so even 0.2 fires often; SelectHidingSpot changes the target
                // only once the current destination is reached.
                if(Random.Range(0f, 1f) <= experience) SelectHidingSpot();
                else if(Vector3.Distance(target, transform.position) <= agent.stoppingDistance + 0.1f)
                    target = GenerateRandomDestination();
                
                if(DetectPlayers()) state = SeekerBotStates.Chasing;
                
                break;

            case SeekerBotStates.Chasing:
                // About a 1% chance per frame of giving up; the same frame still updates the
                // target and may reach Catching.
                if(Random.Range(0f, 1f) < BOREDOM_PROBABILITY) state = SeekerBotStates.Searching;
                target = hidingTarget.position;
                // Catching needs a distance below stopping distance plus 0.35; a stopping distance
                // of 0.5 means closer than 0.85.
                if((target - transform.position).magnitude < agent.stoppingDistance + CATCH_DISTANCE) 
                {
                    target = transform.position;
                    state = SeekerBotStates.Catching;
                }
                break;

            case SeekerBotStates.Catching:
                HSGameStateObserver._GameManager.ReportCatched(hidingTarget.gameObject.name);
                hidingTarget = null;
                state = SeekerBotStates.Searching;
                break;
        }

        if(agent.isOnNavMesh) agent.destination = target;
    }

    private Vector3 GenerateRandomDestination() {
        if(agent == null) return transform.position;

        System.Random randomSeed = new ((int)System.DateTime.Now.Ticks);

        // Calculate a random direction
        float x = Random.Range(agent.stoppingDistance + 0.2f, radius) * (randomSeed.Next(2) == 1 ? -1 : 1);
        float y = Random.Range(agent.stoppingDistance + 0.2f, radius) * (randomSeed.Next(2) == 1 ? -1 : 1);
        float z = Random.Range(agent.stoppingDistance + 0.2f, radius) * (randomSeed.Next(2) == 1 ? -1 : 1);

        // The whole sum, bot position included, is projected onto the plane through the origin
        // with normal up, so height along up is dropped.
        return Vector3.ProjectOnPlane(transform.position + new Vector3(x, y, z), transform.up);
    }

    public override void Activate()
    {
        base.Activate();
        state = SeekerBotStates.Searching;
    }

    public override void Deactivate(){
        base.Deactivate();
        state = SeekerBotStates.Waiting;
    }
    
    void SelectHidingSpot() {
        try {
            List<Vector3> availableHideSpots = HSGameStateObserver._GameManager._Data.hidingSpots;

            // A new spot is picked only after arriving, so a chosen spot is kept until it is
            // reached.
            if(Vector3.Distance(agent.destination, transform.position) <= agent.stoppingDistance + 0.2f) 
                target = availableHideSpots[Random.Range(0, availableHideSpots.Count)];

        } catch {
            if(Vector3.Distance(agent.destination, transform.position) <= agent.stoppingDistance + 0.2f) {
                Debug.LogWarning("There is no Game Manager present, selecting random target");
                target = GenerateRandomDestination();
            }
        }
    }

    private bool DetectPlayers() {
        Collider[] detectedPlayers = Physics.OverlapSphere(transform.position, radius, detectionMask);

        if(detectedPlayers is not null && detectedPlayers.Length != 0) {
            int closestIndex = 0;
            for(int i = 0; i < detectedPlayers.Length; i++) {
                // Linear scan for the nearest collider; on ties the earlier index is kept.
                if((detectedPlayers[i].transform.position - transform.position).magnitude < (detectedPlayers[closestIndex].transform.position - transform.position).magnitude) {
                    closestIndex = i;
                }
            }

            hidingTarget = detectedPlayers[closestIndex].transform;
            return true;
        }

        hidingTarget = null;
        return false;        
    }

}
