/*
 * Gives each subclass T one shared instance. The first to run Awake claims it, and Instance
 * creates a "[Generated]" object holding a new T, kept across scene loads, when none exists yet.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected virtual bool Persistent => false;

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
            if (Persistent)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else if (instance.gameObject != gameObject)
        {
            // A later copy causes every T except the stored one to be destroyed; only the
            // components go, and their GameObjects remain.
            DestroyAllNonInstances();
        }
    }

    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                var tmp = new GameObject(typeof(T).Name + " [Generated]");

                instance = tmp.AddComponent<T>();
                DontDestroyOnLoad(tmp);
            }
            return instance;
        }
    }

    private static void DestroyAllNonInstances()
    {
        var obj = FindObjectsOfType<T>();
        foreach (var item in obj)
        {
            if (item != instance)
            {
                Destroy(item);
            }
        }
    }
}
