using UnityEngine;

/// <summary>
/// Places its object on the character selection circle: Pangle is the angle in degrees round the
/// circle's centre (the parent), and setting it moves the object there, keeping its height. The
/// carousel slots are 30, 150 and 270, 270 being the front.
/// </summary>
public class CircleTransform : MonoBehaviour
{
    [SerializeField] private float radius = 1f;
    [SerializeField] private float angle = 270f;

    public float Pangle
    {
        get => angle;
        set
        {
            angle = value;
            float radians = angle * Mathf.Deg2Rad;
            transform.localPosition = new Vector3(radius * Mathf.Cos(radians), transform.localPosition.y, radius * Mathf.Sin(radians));
        }
    }
}
