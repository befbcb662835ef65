using UnityEngine;

/// <summary>
/// Class responsible for a timely detection of the curves in the animation states.
/// </summary>
public class ThresholdTriggerBehaviour : StateMachineBehaviour
{
    private float sampleTime;

    [SerializeField]
    private string paramCurveName;
    [SerializeField]
    private Vector2 thresholdBand;

    private bool alreadyTriggered;
    private float previousPositiveTime;

    /// <summary>
    /// Method that is responsible for adjusting the time of the current animation
    /// depending on the speed and the current length of the animation
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // This is the state length in seconds at its speed, e.g. 2 s at speed 2 gives 1 s, used to
        // turn normalized time into seconds.
        sampleTime = stateInfo.length / stateInfo.speed;
    }
  
  
    /// <summary>
    /// Method that updates each frame to verify if the animation has reached the driving curve
    /// and to repeat the process everytime the animation stays in a loop. Also, avoid repeat the
    /// process when it is done many times.
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var animValue = animator.GetFloat(paramCurveName);
        // A repeat fires only after the value has left the band since the last trigger, so it
        // fires once per pass through the band, even in a loop.
        var inBand = animValue >= thresholdBand.x && animValue <= thresholdBand.y;
        if (!inBand)
        {
            alreadyTriggered = false;
        }
        else if (!alreadyTriggered)
        {
            // The message is sent to the whole hierarchy from the root, named "On" plus the
            // parameter, and no receiver is required.
            animator.transform.root.BroadcastMessage("On" + paramCurveName, SendMessageOptions.DontRequireReceiver);
            alreadyTriggered = true;
            previousPositiveTime = stateInfo.normalizedTime * sampleTime;
        }
    }

    /// <summary>
    ///  Method charged on restoring the time of the animation until the next animation
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        alreadyTriggered = false;
        // Resetting the last trigger time lets the next entry fire from the start.
        previousPositiveTime = 0;
    }
}
