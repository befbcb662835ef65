using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that handles the scrolling of the icons that belong to the point of interest, 
/// the transformation of the position in the real map to a simulated map, 
/// the rotation of the player icon and the verification if it differs.
/// </summary>
public class MapTransform : MonoBehaviour
{
    //Variables initiales
    // Real World Map
    private MeshRenderer world;
    // Simulated world map
    private SpriteRenderer map;
    // Transform of the player
    private Transform player;
    // Place of the player icon in the simulated map
    private Transform playerIcon;
    // Player icon image
    private Transform playerIconImage;
    // Necesaria para averiguar la rotacion del personaje
    private Character character;
    // The real world offset
    [SerializeField] private Vector3 worldOffset;
    // Maps origin
    private Vector3 worldOrigin;
    // Map size
    private Vector3 worldSize;
    // Referencia al mapa simulado
    private Vector3 mapOrigin;
    // Size of the simulated map
    private Vector3 mapSize;
    // Transform to the type of the player
    private Transform typePlayer;

    // Focus player camera
    // Camera that renders on the final plane the minimap
    [SerializeField] private Camera camGeneral;
    // Camera FOV
    private float camFov;

    /// <summary>
    /// Action responsible for warning if the player is not focused
    /// and its fallen off the camera.
    /// </summary>
    public event Action OnPlayerFocuss;
    /// <summary>
    /// Action responsible for warning if the player is focused
    /// and its on the camera.
    /// </summary>
    public event Action OnPlayerUnfocuss;


    private void Awake()
    {
        // Objects tagged "World" and "Player" must exist at Awake, and the world needs a
        // MeshRenderer for its bounds.
        world = GameObject.FindGameObjectWithTag("World").GetComponent<MeshRenderer>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        map = TransformUtils.Q<SpriteRenderer>(transform, "Map Image");
        playerIcon = TransformUtils.Q<Transform>(transform, "Player landmark");
        playerIconImage = TransformUtils.Q<Transform>(transform, "Player Icon");
        character = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();

    }

    private void Start()
    {
        var bounds = world.bounds;
        // Origin is the minimum corner of the bounds moved by worldOffset; size stays unshifted.
        worldOrigin = bounds.center - bounds.size / 2 + worldOffset;
        worldSize = bounds.size;

        var boundsMap = map.bounds;
        mapOrigin = boundsMap.center - boundsMap.size / 2;
        mapSize = boundsMap.size;
    }

    private void Update()
    {
        // Bounds are read again every frame so a moved or resized map still maps correctly.
        var bounds = world.bounds;
        worldOrigin = bounds.center - bounds.size / 2 + worldOffset;
        worldSize = bounds.size;

        var boundsMap = map.bounds;
        mapOrigin = boundsMap.center - boundsMap.size / 2;
        mapSize = boundsMap.size;


        TransformCoordinates();
        // CheckPlayerIcon returns true when the icon is outside the camera, yet that raises
        // OnPlayerFocuss.
        if (CheckPlayerIcon())
        {
            OnPlayerFocuss?.Invoke();
        }
        else
        {
            OnPlayerUnfocuss?.Invoke();
        }


    }

    /// <summary>
    /// "Function that checks whether the icon is within the camera or has fallen off".
    /// </summary>
    /// <returns>If true, the icon has fallen off the camera, otherwise it is within it.</returns>
    private bool CheckPlayerIcon()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camGeneral);
        Vector3 c = playerIcon.transform.position;
        foreach (var plane in planes)
        {
            // A negative distance means the point is behind one frustum plane, so the icon lies
            // outside the view.
            if (plane.GetDistanceToPoint(c) < 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// "Function that returns the icon of the type of track the player is using".
    /// </summary>
    /// <returns>The gameobject like an icon of the player.</returns>
    private GameObject PlayerActive()
    {
        switch (character.Ptype)
        {
            case Character.Type.boy:
                // Child order under the player must be boy, girl, robot; anything else falls back
                // to the first child.
                return player.transform.GetChild(0).gameObject;
            case Character.Type.girl:
                return player.transform.GetChild(1).gameObject;
            case Character.Type.robot:
                return player.transform.GetChild(2).gameObject;
            default:
                return player.transform.GetChild(0).gameObject;
        }
    }

    /// <summary>
    /// Function that gets the position of the player icon of the current track and based on that
    /// position makes a transformation with respect to the real map.
    /// </summary>
    private void TransformCoordinates()
    {
        // x is divided by the width and z by the depth, e.g. a 200-wide world
        // puts x=50 at 0.25.
        Vector3 relativePos = new Vector3((player.position.x - worldOrigin.x) / worldSize.x, 0, (player.position.z - worldOrigin.z) / worldSize.z);
        // World z becomes map y, flattening the ground plane onto the sprite.
        playerIcon.position = mapOrigin + Vector3.Scale(mapSize, new Vector3(relativePos.x, relativePos.z, 0));
        // The yaw is negated because map z rotation turns the other way from world y rotation.
        playerIconImage.transform.rotation = Quaternion.Euler(0, 0, -PlayerActive().transform.localEulerAngles.y).normalized;
    }

    /// <summary>
    /// Function that takes the relative position of a point given by parameter according to
    /// the real map and apply the transformation that helps to symbolize it in the simulated map.
    /// </summary>
    /// <param name="referencePoint">Position of the point in the actual map</param>
    /// <param name="iconToMove">Position of the point in the simulated map</param>
    public void TransformCoordinatesPointInterest(Transform referencePoint, Transform iconToMove)
    {
        Vector3 relativePos = new Vector3((referencePoint.position.x - worldOrigin.x) / worldSize.x, 0, (referencePoint.position.z - worldOrigin.z) / worldSize.z);
        iconToMove.position = mapOrigin + Vector3.Scale(mapSize, new Vector3(relativePos.x, relativePos.z, 0));
    }

}
