/*
 * Sends the main camera and two cameras found by name into three float render textures the size of
 * the screen, and binds all three textures to one material. Each frame it also passes this
 * object's screen position, scaled to the 0 to 1 range, to that material. The helper cameras copy
 * the main camera's field of view and orthographic size so the three images line up. OnDestroy
 * detaches each texture only from a camera that still uses it, then destroys the textures.
 */
using UnityEngine;

public class PostShadowConfigurator : MonoBehaviour
{
    Camera mainCamera, obstacleCamera, playersCamera;
    [SerializeField]
    Material mat;

    RenderTexture colorRtex, rtex, rtexPlayers;

    private void Awake()
    {
        mainCamera = Camera.main;
        obstacleCamera = GameObject.Find("ObstacleRenderer")?.GetComponent<Camera>();
        playersCamera = GameObject.Find("PlayersRenderer")?.GetComponent<Camera>();

        // Copying both values keeps the helper cameras framed like the main one, whether it uses a
        // perspective or an orthographic projection.
        obstacleCamera.fieldOfView = mainCamera.fieldOfView;
        obstacleCamera.orthographicSize = mainCamera.orthographicSize;

        playersCamera.fieldOfView = mainCamera.fieldOfView;
        playersCamera.orthographicSize = mainCamera.orthographicSize;

        colorRtex = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGBFloat);
        mainCamera.targetTexture = colorRtex;

        rtex = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGBFloat);
        obstacleCamera.targetTexture = rtex;

        rtexPlayers = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGBFloat);
        playersCamera.targetTexture = rtexPlayers;

        mat.SetTexture("_MainTex", rtex);
        mat.SetTexture("_MainTex2", rtexPlayers);
        mat.SetTexture("_MainTex3", colorRtex);
    }

    private void OnDestroy()
    {
        // The comparison leaves alone a camera whose target has since been set to another texture.
        if (mainCamera != null && mainCamera.targetTexture == colorRtex) mainCamera.targetTexture = null;
        if (obstacleCamera != null && obstacleCamera.targetTexture == rtex) obstacleCamera.targetTexture = null;
        if (playersCamera != null && playersCamera.targetTexture == rtexPlayers) playersCamera.targetTexture = null;

        if (colorRtex != null) Destroy(colorRtex);
        if (rtex != null) Destroy(rtex);
        if (rtexPlayers != null) Destroy(rtexPlayers);
    }

    private void Update()
    {
        Vector2 screenPos = mainCamera.WorldToScreenPoint(this.transform.position);
        // Example: pixel (960, 540) on a 1920×1080 screen gives (0.5, 0.5).
        screenPos = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);

        mat.SetFloat("_CenterX", screenPos.x);
        mat.SetFloat("_CenterY", screenPos.y);
    }
}
