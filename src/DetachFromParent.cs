/*
 * Empty component whose only effect is making sure a PositionConstraint is added to the same
 * GameObject.
 */
using UnityEngine;
using UnityEngine.Animations;

[RequireComponent(typeof(PositionConstraint))]
public class DetachFromParent : MonoBehaviour
{
}
