/*
 * Carries the integer that AnswerOption copies into its result on a drop.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleDraggable))]
public class AnswerValue: MonoBehaviour
{
    public int value;
}
