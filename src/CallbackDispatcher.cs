using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets work from other threads run on the main thread during the next Update.
/// </summary>
public class CallbackDispatcher : MonoBehaviour
{
    static CallbackDispatcher instance;

    public static CallbackDispatcher Instance
    {
        get
        {
            // Created lazily and kept across scenes. The first access must happen on the main
            // thread, because it creates a GameObject.
            if (instance == null)
            {
                GameObject singleton = new GameObject("Callback Dispatcher");
                instance = singleton.AddComponent<CallbackDispatcher>();
                DontDestroyOnLoad(instance);
            }

            return instance;
        }
    }

    Queue<System.Action> callbacks = new Queue<System.Action>();

    void Update()
    {
        // Callbacks queued while this loop is running are also run in the same frame.
        while (callbacks.Count > 0)
        {
            Action callback;
            lock (callbacks) callback = callbacks.Dequeue();
            callback?.Invoke();
        }
    }

    /// <summary>
    /// May be called from any thread; the queue is locked while it is changed, because Queue
    /// itself has no locking.
    /// </summary>
    public void DispatchCall(Action call)
    {
        lock (callbacks) callbacks.Enqueue(call);
    }
}
