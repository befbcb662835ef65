/*
 * Maps the character's world position onto a zone texture and logs the pixel color there each time
 * the character moves.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneDetector : MonoBehaviour
{
    [Attributes.Foldout("Information/Configuration")] [SerializeField] private Texture2D zoneTexture;
    [Attributes.Foldout("Information/Configuration")] [SerializeField] private Vector4 minMaxPositions;
    [Attributes.Foldout("Information")] [SerializeField] private List<Zone> zones;
    [Attributes.Foldout("Components")] [SerializeField] private CharacterMovement characterMovement;
    private void Awake()
    {
        // Assigning rather than adding replaces any other onMove handler.
        characterMovement.onMove =   (Vector3 position) => {  DetectZone(position); };
    }
    public void DetectZone(Vector3 postion)
    {
        // minMaxPositions holds min and max X in x,y and min and max Z in z,w; e.g. width 512 with
        // X from -50 to 50 puts x=0 at pixel 256.
        Vector3 position = new Vector3((int)  ( zoneTexture.width / (minMaxPositions.y - minMaxPositions.x) * (postion.x - minMaxPositions.x)),0 ,(int)((zoneTexture.width / (minMaxPositions.w - minMaxPositions.z) * (postion.z - minMaxPositions.z))));
        Color color = zoneTexture.GetPixel((int)position.x, (int)position.z);
        Debug.Log($"X:{position.x},Z:{position.z} = Color: {color}");
    }
}

[System.Serializable]
class Zone
{
    [SerializeField] private List<GameObject> elements;
}
