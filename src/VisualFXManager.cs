/*
 * Scene singleton that plays named visual effects from a pool. Awake loads the sibling Spawner's
 * prefab list from the Resources asset at DATABASE_PATH. Each PlayVFXAt spawns a VisualFX by id,
 * starts it and returns it. It returns null when the id is unknown or the prefab lacks a VisualFX.
 * isPersistent is passed to the singleton base.
 */
using UnityEngine;



[RequireComponent(typeof(Spawner))]
public class VisualFXManager : MonoBehaviourSingleton<VisualFXManager>
{
    [SerializeField] private bool isPersistent = true;

    private Spawner s;

    protected override bool Persistent => isPersistent;
    
    private const string DATABASE_PATH = "VFX Database";
    
    protected override void Awake()
    {
        base.Awake();
        s = GetComponent<Spawner>();
        s.InitFromResources(DATABASE_PATH);
    }

    public VisualFX PlayVFXAt(string id, Vector3 pos, Quaternion? quaternion = null)
    {
        // Without a given parent, the effect goes under this manager; a null rotation means
        // identity.
        VisualFX playable = s.Spawn<VisualFX>(id, pos,quaternion ?? Quaternion.identity, transform);
        if (playable == null) return null;
        playable.Play();
        return playable;
    }
    
    public VisualFX PlayVFXAt(string id, Vector3 pos, Transform parent, Quaternion? quaternion = null)
    {
        VisualFX playable = s.Spawn<VisualFX>(id, pos, quaternion ?? Quaternion.identity, parent);
        if (playable == null) return null;
        playable.Play();
        return playable;
    }
    
    public VisualFX PlayVFXAt(string id, Vector3 pos, RectTransform parent, Quaternion? quaternion = null)
    {
        // A RectTransform parent goes through the same Spawn overload as a plain Transform.
        VisualFX playable = s.Spawn<VisualFX>(id, pos, quaternion?? Quaternion.identity, parent);
        if (playable == null) return null;
        playable.Play();
        return playable;
    }

    public bool PlayScreenSpaceVFX(string id,Camera cam = null)
    {
        return false;
    }
}
