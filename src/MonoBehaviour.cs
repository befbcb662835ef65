/*
 * Gives global-namespace components a serialized folders string, defaulting to "[]".
 */
using UnityEngine;

public class MonoBehaviour : UnityEngine.MonoBehaviour
{
    [SerializeField]
    private string folders = "[]";
}
