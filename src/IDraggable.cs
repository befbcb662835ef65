/*
 * Contract for grab, drag and drop callbacks, plus a settable Active flag.
 */
using UnityEngine;
public interface IDraggable
{
    void OnGrab(Dragger dragger);
    void OnDrag(Transform parent);
    void OnDrop(Transform target,IDropReceiver receiver, string Id);
    bool Active { get; set;  }
}
