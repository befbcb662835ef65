/*
 * Asset that tells EyeAnimationSolver which effector to read, which local axes feed the two
 * offsets, whether each is inverted, which position range maps onto the spritesheet, and which
 * integer offsets to add.
 */
using UnityEngine;
using UnityEngine.Animations;

[CreateAssetMenu(menuName = "Animations/Eye Animation Solver Configuration", fileName = "new Eye Animation Solver Configuration")]
public class EyeAnimationSolverConfiguration : ScriptableObject
{

    [Tooltip("Local offset (in spritesheet units) for X axis offset relative to original uv mapping")]
    public int offsetX;

    [Tooltip("Local offset (in spritesheet units) for Y axis offset relative to original uv mapping")]
    public int offsetY;

    [Header("Motion Controls")]

    public string effector;

    [Tooltip("Minimal Y Axis position")]
    public float motionRangeMin;
    [Tooltip("Max Y Axis position")]
    public float motionRangeMax;

    [Tooltip("Which local axis from effector represent uv X")]
    public Axis effectorAxisX;
    public bool invertX;

    [Tooltip("Which local axis from effector represent uv Y")]
    public Axis effectorAxisY;
    public bool invertY;

    /// <summary>
    /// OnValidate recomputes this as |max − min| whenever the asset is edited; for example, min
    /// -0.5 and max 0.5 give 1.
    /// </summary>
    public float motionRange;

    private void OnValidate()
    {
        // Clean new motion range
        motionRange = Mathf.Abs(motionRangeMax - motionRangeMin);
    }
}
