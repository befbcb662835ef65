/*
 * Adds a serialized folders string, defaulting to "[]", over Unity's ScriptableObject.
 */
using UnityEngine;

public class ScriptableObject : UnityEngine.ScriptableObject
{
    [SerializeField]
    private string folders = "[]";
}
