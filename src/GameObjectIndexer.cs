/*
 * Gives a scene object a category and an id, and fills an empty id with a new GUID in the editor.
 */
using UnityEngine;

public class GameObjectIndexer : MonoBehaviour
{
    public string id;
    public LoadableObjectCategory category;
    void OnValidate()
    {
        if (string.IsNullOrEmpty(id))
        {
            id = System.Guid.NewGuid().ToString();
        }
    }
}
