/*
 * Serializable UnityEvent with one int argument, so listeners can be wired in the Inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class IntUEvent : UnityEvent<int>
{
    
}
