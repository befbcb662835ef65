/*
 * Guides a NavMeshAgent through an ordered array of goal transforms for a tutorial, opening the
 * barrier with the same index at each step. The TutorialInitializer event calls InitializeIA,
 * which marks earlier popups as claimed and teleports the agent through every goal up to the saved
 * index. The instructions-banner event starts the walk to goal 0 only if no goal is set yet. Each
 * frame, ControlAnimations sets the run flag while the agent moves. Once the agent is within the
 * reach threshold of currentPoint, it starts a repeating jump.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class IATutorial : MonoBehaviour
{
    [SerializeField] private Transform[] goals;
    [SerializeField] private GameObject[] Barrers;
    [SerializeField] private TutorialPopUpHandler[] popups;
    [SerializeField] private NavMeshAgent lumusAgent;
    /// <summary>
    /// World-space distance below which the agent counts as having reached currentPoint.
    /// </summary>
    [SerializeField] private float destinationReachTreshold;
    
   
    [SerializeField] private GameObject coinFx;
    private GameObject currentPoint;
    private Animator animatorLumus;
    private float initialSpeed;
    /// <summary>
    /// True while CheckSamePoint is running; it stops ControlAnimations from starting another copy
    /// of the coroutine on every frame spent at the goal.
    /// </summary>
    private bool isLoopingJump;

    private void OnEnable()
    {
        UIManagerInstrucctions.OnBannerFinishIATutorial += GoToFirstPosition;
        TutorialInitializer.OnTutorialInitialized += InitializeIA;
    }
    private void OnDisable()
    {
        UIManagerInstrucctions.OnBannerFinishIATutorial -= GoToFirstPosition;
        TutorialInitializer.OnTutorialInitialized -= InitializeIA;
    }

    private void GoToFirstPosition() {
        if(currentPoint == null)
            GoToPosition(0,false,true);
    }
    private void Awake()
    {
        isLoopingJump = false;
        animatorLumus = lumusAgent.gameObject.GetComponentInChildren<Animator>();
    }
    private void InitializeIA(int index)
    {
        // Popups before the saved index get PfirstClaim true and the rest false; for example,
        // index 2 marks popups 0 and 1.
        for(int i = 0; i < popups.Length; i++)
            popups[i].PfirstClaim = i < index;

        if (index != 0)
        {
            // The loop is inclusive. Index 2 teleports silently through goals 0, 1 and 2, so
            // barriers 0 to 2 are opened and currentPoint ends at goals[2]. Index 0 skips the loop
            // entirely.
            for(int i = 0; i <= index; i++)
                GoToPosition(i, true,false);
        }
    }

    void Update()
    {
        ControlAnimations();
    }

    private void ControlAnimations()
    {
        if (currentPoint != null)
        {
            // Inside the threshold the agent turns toward the goal's local Euler angles over 0.4
            // s. Only when no jump loop is running, it also stops the run animation, triggers a
            // jump and starts CheckSamePoint.
            if (Vector3.Distance(lumusAgent.gameObject.transform.position, currentPoint.transform.position) < destinationReachTreshold)
            {
                LeanTween.rotate(lumusAgent.gameObject, currentPoint.transform.localEulerAngles, .4f);
                if (!isLoopingJump)
                {
                    animatorLumus.SetBool("RunBool", false);
                    animatorLumus.SetTrigger("Jump");
                    StartCoroutine(CheckSamePoint());
                }
            }
            else if (lumusAgent.velocity != Vector3.zero)
            {
                animatorLumus.SetBool("RunBool", true);
            }

        }
    }
    IEnumerator CheckSamePoint()
    {
        isLoopingJump = true;
        while (isLoopingJump)
        {
            if (currentPoint != null)
            {
                GameObject tmpObjec = currentPoint;
                // Compares the goal's name before and after a three-second wait. The same goal
                // repeats the Jump trigger; a different one ends the loop, so ControlAnimations
                // can start a new one on arrival.
                yield return new WaitForSeconds(3);
                GameObject newObject = currentPoint;
                if (tmpObjec.name == newObject.name)
                {
                    animatorLumus.SetTrigger("Jump");
                }
                else
                {
                    isLoopingJump = false;
                }
            }
        }
    }

    public void GoToPosition(int index, bool fastMove, bool sound)
    {
        if (fastMove)
        {
            // The agent is switched off while its transform is moved and back on afterwards, so
            // the teleport is written directly instead of through agent navigation.
            lumusAgent.enabled = false;
            if (index < goals.Length)
                lumusAgent.transform.position = goals[index].position;
            lumusAgent.enabled = true;
            // goals[index] is read here only when index is in range.
            if (index < goals.Length)
                print("Index to fast move tutorial : "+ goals[index]); 
        }
        else
        {
            lumusAgent.destination = goals[index].position;
            print("Index to move normal  tutorial : " + goals[index]);
        }

        // currentPoint is set in both modes; ControlAnimations and CheckSamePoint compare against
        // it.
        if (index < goals.Length)
            currentPoint = goals[index].gameObject;

        if (index < Barrers.Length)
        {
            // Barrier i belongs to goal i. Its collider is disabled and, when sound is on, the
            // tutorial gate sound is stopped and the opening sound is played.
            Barrers[index].gameObject.GetComponent<Collider>().enabled = false;
            if (sound)
            {
                FModHandler.Stop("event:/UserInteface/GatesTut");
                FModHandler.Play("event:/UserInteface/GatesOpen");
            }
            // Barrier 0 keeps its children as they are. For the other barriers, particle systems
            // on direct children are stopped, and children with a SpriteMask are hidden.
            if (index != 0)
            {
                foreach (Transform child in Barrers[index].transform)
                {
                    if (child.gameObject.GetComponent<ParticleSystem>() != null)
                    {
                        child.gameObject.GetComponentInChildren<ParticleSystem>().Stop();
                    }
                    else if (child.gameObject.GetComponent<SpriteMask>() != null)
                    {
                        child.gameObject.SetActive(false);
                    }

                }
            }
        }
    }
}
