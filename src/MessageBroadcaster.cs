/*
 * Sends a method name to every component under a chosen object: this one if it is a hierarchy
 * root, otherwise the root when useRoot is set, otherwise its parent.
 */
using UnityEngine;

public class MessageBroadcaster : MonoBehaviour
{
    [SerializeField] private bool useRoot;
    public void Broadcast(string methodName)
    {
        if (transform.root == transform)
        {
            // DontRequireReceiver means no error when no component has the method.
            BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
        else if (useRoot)
        {
            transform.root.gameObject.BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            transform.parent.gameObject.BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
