using UnityEngine;

/// <summary>
/// Class that is on the interest points so that we can stablish a type
/// and that way apply filters on the minimap.
/// </summary>
public class TypePointOfInterest : MonoBehaviour
{
    [SerializeField] ETypePointOfInterest eTypePointOfInterest;

    /// <summary>
    /// Read by the map to choose each point's sprite and filter name.
    /// </summary>
    public ETypePointOfInterest _ETypePointOfInterest { get => eTypePointOfInterest; set => eTypePointOfInterest = value; }

}
