using UnityEngine;

/// <summary>
/// At most one solver can sit on a GameObject, so the animation and random solvers cannot both
/// drive the same eyes.
/// </summary>
[DisallowMultipleComponent]
public abstract class EyeExpressionSolver : MonoBehaviour
{
    // This class exists only to normalize the expression solvers and avoid conflict when configuring eyes.
}
