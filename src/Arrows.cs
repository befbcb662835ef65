/*
 * Forwards arrow animation requests by name to the InstructionsPanel found on this object or one
 * of its parents.
 */
using UnityEngine;

public class Arrows : MonoBehaviour
{
    private InstructionsPanel instructions;

    private void Awake()
    {
        instructions = GetComponentInParent<InstructionsPanel>();
    }

    public void PlayArrowAnimationByName(string animationName)
    {
        instructions.PlayArrowAnimationByName(animationName);
    }
}
