/*
 * Serializable pair of a Button and a UnityEvent, set together in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class ExtraEventButton 
{
    public Button button;
    public UnityEvent onClick;
}
