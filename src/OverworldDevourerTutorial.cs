/*
 * Runs a tutorial version of the overworld enemy's wait, chase and return loop. Unlike the main
 * enemy, it has no pause check and no detection flag, so it chases as soon as any Character is
 * inside the sphere. Touching the target has no effect. Chasing faces the target, while returning
 * moves in world space without turning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DevourerFight.DFGameManager;

public class OverworldDevourerTutorial : MonoBehaviour
{
    [SerializeField]
    Vector3 center;
    [SerializeField]
    float materializingRadius;
    [SerializeField]
    float detectionRadius;
    [SerializeField]
    float motionSpeed;
    [SerializeField]
    string questionPath;
    [SerializeField]
    int state;
    Transform target;
    Vector3 startEuler;

    const int WAITING = 0;
    const int CHASING = 1;
    const int RETURNING = 2;

    
    void OnValidate()
    {
        center = transform.position;
    }

    private void Awake() {
        startEuler = transform.localEulerAngles;
    }



    void Start()
    {
    }

    // Update is called once per frame.
    void Update()
    {
        StateMachine();
    }


    void StateMachine()
    {
        switch (state)
        {
            case WAITING:
                Sense();
                break;
            case CHASING:
                Chase();
                break;
            case RETURNING:
                Return();
                break;
            default:
                break;
        }
    }

    void Sense() {
        Collider[] results = Physics.OverlapSphere(transform.position, detectionRadius);

        foreach (Collider c in results) {

            // The first collider whose object or children carry a Character becomes the target at
            // once.
            if (c.GetComponentInChildren<Character>()) {
                target = c.transform;
                state = CHASING;
                return;
            }

        } 
        return;
    }

    void Chase() {
        // As in the main enemy, the leash is the distance from the home point.
        if (Vector3.Distance(transform.position, center) > detectionRadius)
        {
            state = RETURNING;
            transform.localEulerAngles = startEuler;
            return;
        }

        if (target == null) {
            return;
        }
        Vector3 dir = (target.position - transform.position).normalized;

        Debug.DrawLine(transform.position, transform.position + dir, Color.magenta, 1);

        transform.position += dir * motionSpeed * Time.deltaTime;
        transform.forward = dir;
    }

    void Return() {
        // Home counts as reached within a tenth of detectionRadius.
        if (Vector3.Distance(transform.position, center) <= detectionRadius * 0.1f)
        {
            print(Vector3.Distance(transform.position, center));
            state = WAITING;
            transform.localEulerAngles = startEuler;
            return;
        }

        Vector3 dir = (center - transform.position).normalized;

        // Translate moves in local space by default, so this step is given in world space
        // to head straight for the home point.
        transform.Translate(dir * Time.deltaTime * motionSpeed, Space.World);

        Debug.DrawLine(transform.position, transform.position + dir);
    }


    private void OnCollisionEnter(Collision collision)
    {
    }

    IEnumerator WaitFrameForReturn()
    {
        yield return null;
        // Switches to RETURNING after one frame without moving the enemy home.
        state = RETURNING;
    }
}
