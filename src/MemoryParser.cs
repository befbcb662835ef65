using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base for loaders that show or hide every scene object of one category from a saved id-to-bool
/// dictionary.
/// </summary>
public abstract class MemoryParser : MonoBehaviour
{
    /// <summary>
    /// Event called when the GameData is succesfully read by the parser
    /// </summary>
    public event System.Action<object> OnLoadSuccess
    {
        add
        {
            // Adding the same handler twice is ignored, so each handler fires at most once per
            // event.
            if (onLoadSuccess == null || !onLoadSuccess.GetInvocationList().Contains(value))
            {
                onLoadSuccess += value;
            }
        }

        remove
        {
            // Removing a handler that was never added does nothing.
            if (onLoadSuccess != null && onLoadSuccess.GetInvocationList().Contains(value))
            {
                onLoadSuccess -= value;
            }
        }
    }

    /// <summary>
    /// Event called when the GameData could not be read by the parser
    /// </summary>
    public event System.Action<object> OnLoadFail
    {
        add
        {
            if (onLoadFail == null || !onLoadFail.GetInvocationList().Contains(value))
            {
                onLoadFail += value;
            }
        }

        remove
        {
            if (onLoadFail != null && onLoadFail.GetInvocationList().Contains(value))
            {
                onLoadFail -= value;
            }
        }
    }

    private System.Action<object> onLoadSuccess;
    private System.Action<object> onLoadFail;

    /// <summary>
    /// Gameobjects of this category will be deactivated/activated by this class
    /// </summary>
    [SerializeField] LoadableObjectCategory targetCategory;

    /// <summary>
    /// If true, chests will verify their gamedata when the game starts running.
    /// Disable if need custom initialization order
    /// </summary>
    [SerializeField] bool initializeOnAwake;

    /// <summary>
    /// Should fill this property using GameData values
    /// </summary>
    protected abstract Dictionary<string, bool> activationIformation { get; }

    /// <summary>
    /// Runs in Awake, so GameData should already be loaded, or the accessor starts an asynchronous
    /// load and this pass finds nothing.
    /// </summary>
    private void Awake()
    {
        if (initializeOnAwake)
        {
            LoadFromGameData();
        }
    }

    /// <summary>
    /// Find all the GameObjectIndexer components of the scene, GameObjects containing those components will be deactivated/
    /// activated using boolean values provided by the disired activationInfo dictionary.
    /// </summary>
    /// <returns>Returns true if everything went fine</returns>
    protected virtual bool LoadFromGameData()
    {
        Dictionary<string, bool> activationInfo = activationIformation;
        // Null or empty data leaves every object in its scene state; an empty dictionary does not
        // force objects on.
        if (activationInfo != null && activationInfo.Count > 0)
        {
            // Finds only active objects, so an object hidden by an earlier pass is not found or
            // reconsidered here.
            IEnumerable<GameObjectIndexer> filteredIndexers = FindObjectsOfType<GameObjectIndexer>().Where(x => x.category == targetCategory);

            foreach (GameObjectIndexer indexer in filteredIndexers)
            {
                if (activationInfo.ContainsKey(indexer.id))
                {
                    indexer.gameObject.SetActive(activationInfo[indexer.id]);
                }
                else
                {
                    // Ids with no saved entry are shown, so objects added after a save start out
                    // visible.
                    indexer.gameObject.SetActive(true);
                }
            }
            onLoadSuccess?.Invoke(activationInfo);
            return true;
        }
        onLoadFail?.Invoke(activationInfo);
        return false;
    }
}

[System.Serializable]
public class IndexedGameObject
{
    public string id;
    public GameObject objectReference;
}
