/*
 * Controls an overworld enemy with an integer state machine that pauses while the game is
 * soft-paused. WAITING scans a sphere for a Character; CHASING moves toward it until the enemy
 * strays more than detectionRadius from its home point; RETURNING walks home until within a tenth
 * of that radius. Touching the chased target starts a fight through DFGameManager and resets the
 * enemy home one frame later. Disable hides it, records the defeat when saving to web, and spawns
 * a death effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DevourerFight.DFGameManager;

[RequireComponent(typeof(GameObjectIndexer))]
public class OverworldDevourer : MonoBehaviour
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
    /// <summary>
    /// Serialized so a starting state can be set in the Inspector; values other than 0, 1 and 2
    /// leave the enemy idle.
    /// </summary>
    [SerializeField]
    int state;

    Transform target;
    Vector3 startEuler;

    /// <summary>
    /// The enemy may chase only after one Sense pass has found no Character. It starts false and is
    /// cleared after each fight, so a player still inside the sphere must leave it before being
    /// chased.
    /// </summary>
    bool detectionFlag;

    const int WAITING = 0;
    const int CHASING = 1;
    const int RETURNING = 2;

    public bool _HasQuesion => questionPath != null;

    void OnValidate()
    {
        // Runs in the editor when values change, so the home point follows where the object is
        // placed.
        center = transform.position;
    }

    private void Awake()
    {
        startEuler = transform.localEulerAngles;
    }

    // Update is called once per frame.
    void Update()
    {
        if (!PauseGameManager.Instance.softPaused)
        {
            StateMachine();
        }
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

    void Sense()
    {
        Collider[] results = Physics.OverlapSphere(transform.position, detectionRadius);
        bool foundCharacter = false;
        foreach (Collider c in results)
        {
            // Checks the collider's object and its children for a Character.
            if (c.GetComponentInChildren<Character>())
            {
                foundCharacter = true;
                if (!detectionFlag)
                    break;
                target = c.transform;
                state = CHASING;
                break;
            }
        }
        if (!foundCharacter)
        {
            detectionFlag = true;
        }
    }

    void Chase()
    {
        // The leash is measured from the home point, not from the target.
        if (Vector3.Distance(transform.position, center) > detectionRadius)
        {
            state = RETURNING;
            transform.localEulerAngles = startEuler;
            return;
        }

        if (target == null)
        {
            return;
        }
        Vector3 dir = (target.position - transform.position).normalized;
        Debug.DrawLine(transform.position, transform.position + dir, Color.magenta, 1);
        transform.position += dir * motionSpeed * Time.deltaTime;
        // Faces the movement direction; startEuler is restored on leaving the chase and on
        // arriving home.
        transform.forward = dir;
    }

    void Return()
    {
        // For example, a detectionRadius of 10 means arriving within 1 unit of the home point
        // counts as home.
        if (Vector3.Distance(transform.position, center) <= detectionRadius * 0.1f)
        {
            state = WAITING;
            transform.localEulerAngles = startEuler;
            return;
        }
        Vector3 dir = (center - transform.position).normalized;
        transform.position += dir * Time.deltaTime * motionSpeed;
        transform.forward = dir;
        Debug.DrawLine(transform.position, transform.position + dir);

    }

    private void OnCollisionEnter(Collision collision)
    {
        // target holds the collider transform found by Sense, so only that collider starts a
        // fight.
        if (collision.collider.transform == target)
        {
            DevourerFight.DFGameManager.Instance.StartGame(questionPath, this, loseCoins);
            target = null;
            detectionFlag = false;
            StopAllCoroutines();
            // After one frame the enemy is placed at the home point in RETURNING, so the next
            // Return sees distance 0 and switches to WAITING.
            StartCoroutine(WaitFrameForReturn());
        }
    }

    IEnumerator WaitFrameForReturn()
    {
        yield return null;
        state = RETURNING;
        transform.position = center;
    }
    public bool loseCoins=true;
    public static GameObject effectDevourer;

    public void Disable()
    {
        Debug.Log("Disable");
        gameObject.SetActive(false);

        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web) 
        {
            // The ContainsKey check keeps Add from throwing when the id is already recorded.
            if (!GameData.Current._AliveDevourers.ContainsKey(GetComponent<GameObjectIndexer>().id))
            {
                GameData.Current._AliveDevourers.Add(GetComponent<GameObjectIndexer>().id, false);
            }
        }
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web) 
        {
            GoalsController.ModifieGoalsValues("_DefeatedDevourers", 1);
        }
        Vector3 t = gameObject.GetComponent<Transform>().position;

        // The static field keeps only the most recently spawned death effect.
        effectDevourer = Instantiate(Resources.Load<GameObject>("ALC_devorador_idle_v3 after death Variant"), transform.position, transform.rotation);

        SkinnedMeshRenderer skin = effectDevourer.transform.GetChild(0).GetChild(0).gameObject.GetComponent<SkinnedMeshRenderer>();
        // Writing to sharedMaterial passes the effect's position to every renderer using that
        // material.
        skin.sharedMaterial.SetFloat(name: "_X", value: effectDevourer.transform.position.x);
        skin.sharedMaterial.SetFloat(name: "_Y", value: effectDevourer.transform.position.y);
        skin.sharedMaterial.SetFloat(name: "_Z", value: effectDevourer.transform.position.z);
    }
}
