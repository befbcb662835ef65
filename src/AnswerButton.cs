/*
 * Relays a UI click to the onClick callback, and does nothing when the callback is unset.
 */
using System;
using UnityEngine;

public class AnswerButton : MonoBehaviour
{
    public Action onClick;

    public void OnClick()
    {
        onClick?.Invoke();
    }
}
