/*
 * Serializable inspector data holding a tube name and four direction flags; _Instructions returns
 * the flags as a new array ordered up, left, right, down.
 */
using UnityEngine;


[System.Serializable]
public struct TubePlacementIntructions
{
    [SerializeField] string name;
    [SerializeField] bool up;
    [SerializeField] bool left;
    [SerializeField] bool right;
    [SerializeField] bool down;

    public string _Name { get => name; }
    public bool[] _Instructions { get => new bool[] { up, left, right, down }; }
}
