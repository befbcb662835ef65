/*
 * Drives the map view's cameras: a follow-player camera and a free general camera that the user
 * pans and zooms. Each frame Update reads the scroll wheel on Windows or a two-finger pinch on iOS
 * and Android, then applies a drag pan. Any real zoom or pan switches the view from the player
 * camera to the general camera. When the map's focus event fires, FocusOnPlayer tweens the general
 * camera back onto the player camera, and ResetGeneralCamera then hands the view back to it.
 */
using UnityEngine.Events;
using UnityEngine;
 using City;

public class CameraManagerMiniMap : MonoBehaviour
{
    /// <summary>
    /// camFocusPlayer is the resting view, and camGeneral is the one that pan and zoom move. At
    /// most one of them is left active by the code below.
    /// </summary>
    [Attributes.Foldout("Camaras")]
    [SerializeField] Camera camFocusPlayer;
    [Attributes.Foldout("Camaras")]
    [SerializeField] Camera camGeneral;


    /// <summary>
    /// minZoom and maxZoom bound the general camera's orthographic size, and zoomIntensity scales
    /// only the scroll wheel. timeToFocus is the length of both tweens in FocusOnPlayer.
    /// </summary>
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float zoomIntensity;
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float minZoom;
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float maxZoom;
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float timeToFocus;

    /// <summary>
    /// World-space limits for the general camera's x and y, applied by ClampCamera after every pan
    /// step.
    /// </summary>
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float minXCameraPosition;
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float maxXCameraPosition;
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float minYCameraPosition;
    [Attributes.Foldout("Configuration Cameras")]
    [SerializeField] float maxYCameraPosition;

    //2D Maps
    Vector3 touchStart;

    float mapMinX, mapMaxX, mapMinY, mapMaxY;

    MapManager mapManager;

    UIManager uiManager;
    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so the MapManager is found
    /// even while the map is hidden. Only the first match is kept, and Start dereferences it, so
    /// one must exist.
    /// </summary>
    void Awake()
    {
        uiManager = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<UIManager>();
        //Busqueda del mapManager inactivo.
        MapManager[] result = Resources.FindObjectsOfTypeAll<MapManager>();

        if (result.Length > 0)
        {
            mapManager = result[0];
        }
    }

    /// <summary>
    /// Subscriptions happen in Start so that Awake has already resolved mapManager and uiManager.
    /// </summary>
    private void Start()
    {
        mapManager.OnFocusPlayer += FocusOnPlayer;
        uiManager._MapUIModule.OnTurnOnMap += ResetGeneralCamera;
    }

    void OnDisable()
    {
        mapManager.OnFocusPlayer -= FocusOnPlayer;
        uiManager._MapUIModule.OnTurnOffMap -= ResetGeneralCamera;
    }

    /// <summary>
    /// Platforms other than Windows, iOS and Android get no zoom input, but panning runs
    /// everywhere.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Zoom(Input.GetAxis("Mouse ScrollWheel") * zoomIntensity);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // Pinch output is in pixels, so it is scaled by 0.01. Spreading the fingers by 50 px
            // gives an increment of 0.5.
            Zoom(PinchMobile() * 0.01f);
        }
        PanCamera();
    }

    /// <summary>
    /// Drag-to-pan: the world point under the cursor at press time is kept, and the camera is
    /// shifted so that point stays under the cursor.
    /// </summary>
    void PanCamera()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = camGeneral.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButton(0))
        {
            // After the previous frame's move, the current cursor maps to a new world point. For
            // example, with the start at x=5 and the cursor now at x=3, direction.x is 2 and the
            // camera moves 2 units to the right.
            Vector3 direction = touchStart - camGeneral.ScreenToWorldPoint(Input.mousePosition * 1f);
            camGeneral.transform.position = ClampCamera(camGeneral.transform.position + direction);

            // Holding still gives a zero direction, so a plain click does not switch cameras.
            if (direction != Vector3.zero)
            {
                camGeneral.gameObject.SetActive(true);
                camFocusPlayer.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only x and y are clamped, and z is kept so the camera's depth never changes.
    /// </summary>
    Vector3 ClampCamera(Vector3 targetPosition)
    {
        float minX = minXCameraPosition;
        float maxX = maxXCameraPosition;
        float minY = minYCameraPosition;
        float maxY = maxYCameraPosition;

        float posX = Mathf.Clamp(targetPosition.x, minX, maxX);
        float posY = Mathf.Clamp(targetPosition.y, minY, maxY);

        return new Vector3(posX, posY, targetPosition.z);
    }

    /// <summary>
    /// Returns the change in distance between two touches since the last frame: positive when
    /// spreading, negative when pinching, and 0 unless exactly two touches are down.
    /// </summary>
    float PinchMobile()
    {
        float distance = 0f;
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // The previous positions are rebuilt from each touch's deltaPosition.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            distance = touchDeltaMag - prevTouchDeltaMag;
        }
        return distance;
    }

    /// <summary>
    /// A positive increment reduces the orthographic size, which zooms in. With size 10, increment
    /// 2 and limits 3–15, the result is 8.
    /// </summary>
    void Zoom(float increment)
    {
        camGeneral.orthographicSize = Mathf.Clamp(camGeneral.orthographicSize - increment, minZoom, maxZoom);
        if (increment != 0)
        {
            camGeneral.gameObject.SetActive(true);
            camFocusPlayer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The general camera takes the player camera's position and size, so the next pan or zoom
    /// starts from the player view with no jump.
    /// </summary>
    void ResetGeneralCamera()
    {
        camGeneral.gameObject.SetActive(false);
        camFocusPlayer.gameObject.SetActive(true);
        camGeneral.transform.position = camFocusPlayer.transform.position;
        camGeneral.orthographicSize = camFocusPlayer.orthographicSize;
    }

    /// <summary>
    /// Both tweens share timeToFocus and therefore end together. Only the size tween's completion
    /// calls ResetGeneralCamera.
    /// </summary>
    void FocusOnPlayer()
    {
        LeanTween.move(camGeneral.gameObject, camFocusPlayer.transform.position, timeToFocus);

        LeanTween.value(camGeneral.gameObject, camGeneral.orthographicSize, camFocusPlayer.orthographicSize, timeToFocus).setOnUpdate(
            (float value) => {
                camGeneral.orthographicSize = value;
            }).setOnComplete(() =>
            {
                ResetGeneralCamera();
            });
    }
}
