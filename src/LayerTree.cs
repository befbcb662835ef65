/*
 * On Start, moves this object and its active descendants from searchedLayer to targetLayer;
 * inactive children and other layers are left as they are.
 */
using System.Linq;
using UnityEngine;

public class LayerTree : MonoBehaviour
{
    [SerializeField] private int searchedLayer;
    [SerializeField] private int targetLayer;
    private void Start()
    {
        foreach (var obj in from item in GetComponentsInChildren<Transform>()
                             where item.gameObject.layer == searchedLayer
                             select item.gameObject)
        {
            obj.layer = targetLayer;
        }
    }
}
