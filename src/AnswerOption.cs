/*
 * Drop target that locks itself and takes a dropped AnswerValue's value as result; removal unlocks
 * it and resets result to -1.
 */
using Attributes;
using System;
using UnityEngine;

public class AnswerOption : MonoBehaviour, IDropReceiver
{
    [field: SerializeField] public bool Locked { get; set; }

    [Title("Information")]
    public int result = -1;
    public Action onUpdatedAnswer;

    public void OnReceive(Transform t)
    {
        Locked = true;

        AnswerValue value = t.GetComponentInChildren<AnswerValue>();

        // A drop without an AnswerValue still locks the option but does not notify.
        if(value != null)
        {
            result = value.value;
            onUpdatedAnswer?.Invoke();
        }
    }

    public void OnRemove()
    {
        Locked = false;
        result = -1;
        onUpdatedAnswer?.Invoke();
    }
}
