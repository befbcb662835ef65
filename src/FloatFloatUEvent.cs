/*
 * Serializable UnityEvent with two float arguments, so listeners can be wired in the Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class FloatFloatUEvent : UnityEvent<float,float>{}
