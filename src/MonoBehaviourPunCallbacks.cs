/*
 * Adds a serialized folders string, defaulting to "[]", over Photon's callback base class.
 */
using Photon.Pun;

public class MonoBehaviourPunCallbacks : Photon.Pun.MonoBehaviourPunCallbacks
{
    [UnityEngine.SerializeField]
    private string folders = "[]";
}
