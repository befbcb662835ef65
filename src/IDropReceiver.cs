/*
 * Contract for receiving and removing a dropped Transform, plus a settable Locked flag.
 */
using UnityEngine;


public interface IDropReceiver
{
       void OnReceive(Transform t);
       void OnRemove();
       bool Locked { get; set;  }
}
