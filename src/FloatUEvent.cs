/*
 * Serializable UnityEvent with one float argument, so listeners can be wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class FloatUEvent: UnityEvent<float>{}
