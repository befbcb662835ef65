/*
 * Pools inactive copies of named prefabs and hands them out by name. FillStock builds the pool
 * from the prefabs list, either on Awake, from a Resources configuration, or lazily on the first
 * spawn. SpawnBase reuses the first inactive object for an id, or instantiates a new one and adds
 * it to the pool. Every public Spawn and SpawnRandom overload funnels into SpawnBase, and an
 * object becomes reusable once it is deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    [SerializeField] private bool initializeOnAwake = false;
    /// <summary>
    /// Entries may share a name. FillStock merges their start counts into one list, while the
    /// fallback in SpawnBase instantiates from the first entry with that name.
    /// </summary>
    public List<SpawnerAssetInfo> prefabs;

    /// <summary>
    /// Keyed by entry name; each list holds every object made for that name, active or not.
    /// </summary>
    protected Dictionary<string, List<GameObject>> stock;

    /// <summary>
    /// Set only after FillStock completes; while false, SpawnBase fills the stock before spawning.
    /// </summary>
    private bool initialized = false;

    public virtual void Awake()
    {
        // Without this flag the stock stays empty until InitFromResources or the first spawn.
        if (initializeOnAwake is false) return;
        FillStock();
    }

    public void InitFromResources(string path)
    {
        // The path is relative to a Resources folder. A missing asset leaves prefabs and stock
        // unchanged.
        SpawnerConfiguration configuration = Resources.Load<SpawnerConfiguration>(path);
        if (configuration == null) return;
        // Replaces the Inspector list. FillStock then builds a new dictionary, and objects from an
        // earlier fill stay in the scene untracked.
        prefabs = configuration.data;

        FillStock();
    }

    public void ClearStock()
    {
        // Destroys the pooled objects and empties their lists, keeping the entries in the
        // dictionary.
        if (stock is null) return;
        foreach (var manageables in stock.Values)
        {
            if (manageables is null) continue;
            if(manageables.Count == 0) continue;
            foreach (var go in manageables)
            {
                Destroy(go);
            }
            // initialized stays true, so the next spawn of a cleared id finds an empty list and
            // instantiates a fresh object in the catch branch.
            manageables.Clear();
        }
    }

    private void FillStock()
    {
        // Reset first: if filling throws partway, initialized stays false and the next SpawnBase
        // calls FillStock again.
        initialized = false;
        stock = new Dictionary<string, List<GameObject>>();
        foreach (var askedAsset in prefabs)
        {
            List<GameObject> assetList;
            if (stock.ContainsKey(askedAsset.name))
            {
                assetList = stock[askedAsset.name];
            }
            else
            {
                assetList = new List<GameObject>();
                stock.Add(askedAsset.name, assetList);
            }
           
            // A startCount of zero or less makes no objects but still registers the name, so
            // spawns of it grow the pool through the catch branch.
            for (int i = 0; i < askedAsset.startCount; i++)
            {
                // Pooled copies are parked at (10000, 10000, 10000) and deactivated, so they stay
                // hidden until spawned.
                var go = Instantiate(askedAsset.prefab, Vector3.one * 10000, Quaternion.identity);
                go.SetActive(false);
                assetList.Add(go);
            }
        }
        initialized = true;
    }

    private T SpawnBase<T>(string id, Vector3? pos = null, Quaternion? rot = null, Vector3? scale = null,
        Transform parent = null) where T : Component
    {
        if(initialized is false)
            FillStock();
        
        if(stock is null) return null;
        // Ids missing from the stock give null, even if the prefabs list gained them after
        // filling.
        if(stock.ContainsKey(id) is false) return null;
        Vector3 p;
        Quaternion r;
        // A missing position means the origin; a missing rotation means identity.
        if (pos.HasValue is false)
            p = Vector3.zero;
        else
            p = pos.Value;
        if (rot.HasValue is false)
            r = Quaternion.identity;
        else
            r = rot.Value;
        
        GameObject go;
        try
        {
           // First throws when every pooled object for the id is active or the list is empty.
           // Control then goes to the catch branch, which grows the pool.
           go = stock[id].First(x => x.activeSelf is false);
           Transform transform = go.transform;
           transform.rotation = r;
           transform.position = p;
           // SetParent keeps world space by default, so the pose set above survives; a null parent
           // moves the object to the scene root.
           transform.SetParent(parent); 
        }
        catch
        {
            // The pool grows by one object, copied from the first entry with this name and created
            // directly under parent at the chosen pose.
            var askedAsset = prefabs.FirstOrDefault(x => x.name == id);
            if (askedAsset is null) return null;
            if (askedAsset.prefab == null)
            {
                return null;
            }
            go = Instantiate(askedAsset.prefab, p, r, parent);
            stock[id].Add(go);
        }

        Vector3 s;
        if (scale.HasValue is false)
        {
            // Without a scale, the object keeps its current local scale, which for a reused object
            // is whatever its last use left.
            s = go.transform.localScale;
        }
        else
        {
            s = scale.Value;
        }
        
        go.transform.localScale = s;
        go.SetActive(true);

        // A spawned object without a T component is destroyed, and null is returned.
        var comp = go.GetComponent<T>();
        
        if (comp == null)
        {
            Destroy(go);
        }

        return comp;
    }

    private GameObject SpawnBase(string id, Vector3? pos = null, Quaternion? rot = null, Vector3? scale = null,
        Transform parent = null) 
    {
        // Every GameObject has a Transform, so the component check in the generic path cannot fail
        // here.
        Transform spawned = SpawnBase<Transform>(id, pos, rot, scale, parent);
        return spawned == null ? null : spawned.gameObject;
    }

    public GameObject GetPrefab(string id)
    {
        // Reads the first entry with the name, or null when none matches; the pool is not touched.
        return prefabs.FirstOrDefault(prfb => prfb.name == id)?.prefab;
    }

    #region Component Returns Section
    
    #region Pos Extension

    public T Spawn<T>(string id, Vector3 pos) where T : Component
    {
        return SpawnBase<T>(id, pos);
    }

    #endregion

    #region Pos & Rot Extension

    public T Spawn<T>(string id, Vector3 pos, Quaternion rot) where T : Component
    {
        return SpawnBase<T>(id, pos, rot);
    }

    #endregion

    #region Pos & Rot & Scale Extension

    public T Spawn<T>(string id, Vector3 pos, Quaternion rot, Vector3 scale) where T : Component
    {
        return SpawnBase<T>(id, pos, rot, scale);
    }

    public T Spawn<T>(string id, Vector3 pos, Quaternion rot, Vector3 scale, Transform parent) where T : Component
    {
        return SpawnBase<T>(id, pos, rot, scale, parent);
    }

    public T Spawn<T>(string id, Vector3 pos, Quaternion rot, Transform parent) where T : Component
    {
        return SpawnBase<T>(id, pos, rot, null, parent);
    }
    
    #endregion

    #region Random Object Region

    public T SpawnRandom<T>(System.Random r,Vector3 pos) where T : Component
    {
        // Next(0, Count) picks a uniform index in [0, Count), so names listed twice are drawn
        // twice as often; an empty list makes the indexer throw.
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase<T>(id, pos);
    }
    
    public T SpawnRandom<T>(System.Random r, Vector3 pos, Vector3 scale) where T : Component
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase<T>(id, pos, null, scale);
    }
    public T SpawnRandom<T>(System.Random r, Vector3 pos, Quaternion rot) where T : Component
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase<T>(id,pos,rot);
    }
    public T SpawnRandom<T>(System.Random r, Vector3 pos, Quaternion rot, Vector3 scale) where T : Component
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase<T>(id,pos,rot,scale);
    }
    
    public T SpawnRandom<T>(System.Random r, Vector3 pos, Quaternion rot, Vector3 scale, Transform parent) where T : Component
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase<T>(id, pos, rot, scale, parent);
    }
    public T SpawnRandom<T>(System.Random r, Vector3 pos, Quaternion rot, Transform parent) where T : Component
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase<T>(id, pos, rot, null, parent);
    }
    #endregion
    #endregion

    #region GameObject Returns Section
    
    public GameObject Spawn(string id, Transform parent)
    {
        // Uses the parent's world position and rotation, and copies the parent's local scale into
        // the spawned object's own local scale under that parent.
        return SpawnBase(id, parent.position, parent.rotation, parent.localScale, parent);
    }
    #region Pos Extension
    public GameObject Spawn(string id, Vector3 pos)
    {
        return SpawnBase(id, pos);
    }
    #endregion

    #region Pos & Rot Extension
    public GameObject Spawn(string id, Vector3 pos, Quaternion rot)
    {
        return SpawnBase(id, pos, rot);
    }
    #endregion

    #region Pos & Rot & Scale Extension
    public GameObject Spawn(string id, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        return SpawnBase(id, pos, rot, scale);
    }
    public GameObject Spawn(string id, Vector3 pos, Quaternion rot, Vector3 scale, Transform t)
    {
        return SpawnBase(id, pos, rot, scale, t);
    }
    public GameObject Spawn(string id, Vector3 pos, Quaternion rot, Transform t)
    {
        return SpawnBase(id, pos, rot, null, t);
    }
    #endregion

    #region Random Object Region
    public GameObject SpawnRandom(System.Random r,Vector3 pos)
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase(id, pos);
    }
    
    public GameObject SpawnRandom(System.Random r, Vector3 pos, Quaternion rot)
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase(id,pos,rot);
    }
    public GameObject SpawnRandom(System.Random r, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase(id,pos,rot,scale);
    }
    
    public GameObject SpawnRandom(System.Random r, Vector3 pos, Quaternion rot, Vector3 scale, Transform parent)
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase(id, pos, rot, scale, parent);
    }
    public GameObject SpawnRandom(System.Random r, Vector3 pos, Quaternion rot, Transform parent)
    {
        string id = prefabs[r.Next(0, prefabs.Count)].name;
        return SpawnBase(id, pos, rot, null, parent);
    }
    #endregion
    
    #endregion
}

/// <summary>
/// One pool entry: the lookup name, the prefab to copy and how many copies FillStock makes up
/// front.
/// </summary>
[Serializable]
public class SpawnerAssetInfo
{
    public string name;
    public GameObject prefab;
    public int startCount;

    public SpawnerAssetInfo(string name, GameObject prefab, int startCount)
    {
        this.name = name;
        this.prefab = prefab;
        this.startCount = startCount;
    }
}
