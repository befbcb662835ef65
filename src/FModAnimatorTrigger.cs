/*
 * Animator state behaviour that plays an FMOD event by path when its state is entered, updated or
 * exited, as chosen by the flags in executionMode.
 */
using FMODUnity;
using System;
using UnityEngine;

public class FModAnimatorTrigger : StateMachineBehaviour
{
    [SerializeField] private Triggertype executionMode;

    [SerializeField]
    private string eventPath;

    [Flags]
    private enum Triggertype
    {
        /// <summary>
        /// Values start at 1 &lt;&lt; 1 = 2, so 0 selects nothing; Enter plus Exit is 2 | 8 = 10.
        /// </summary>
        Enter = 1 << 1,
        Update = 1 << 2,
        Exit = 1 << 3,
    }


    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (executionMode.HasFlag(Triggertype.Enter))
        {
            FModHandler.Play(eventPath);
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (executionMode.HasFlag(Triggertype.Update))
        {
            // Unity calls this every frame while the state runs, so Play is repeated each frame.
            FModHandler.Play(eventPath);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (executionMode.HasFlag(Triggertype.Exit))
        {
            FModHandler.Play(eventPath);
        }
        else
        {
            // Without the Exit flag, leaving the state stops the event instead, so a sound started
            // on Enter ends with the state.
            FModHandler.Stop(eventPath);
        }
    }
}
