/*
 * Applies a full-screen shader effect by sending the attached camera's image into a RenderTexture
 * and showing that texture through a material on a stretched RawImage. Awake builds an output
 * camera, a screen-space-camera canvas and the image, loads the shader from Resources, caches
 * shader property IDs and pushes the inspector values into the material. It then leaves the effect
 * disabled. Enable and Disable switch the output camera together with the source camera's target
 * texture, so the scene reaches the screen either directly or through the effect. OnValidate
 * re-pushes inspector edits once Awake has run.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class PostProcessing : MonoBehaviour
{
    private const string POST_PROCESSING_SHADER_PATH = "Shaders/BelvivexPostProcessing";

    private const string TONE_MAPPING = "_ToneMapping";
    private const string POST_EXPOSURE = "_PostExposure";
    private const string CONTRAST = "_Contrast";
    private const string SATURATION = "_Saturation";
    private const string COLOR_FILTER = "_ColorFilter";
    private const string VIGNETTE_RADIUS = "_VignetteRadius";
    private const string VIGNETTE_POWER = "_VignettePower";
    private const string VIGNETTE_COLOR = "_VignetteColor";
    private const string TILT_SHIFT_FADE = "_TiltShifFade";
    private const string TILT_SHIFT_BANDS = "_TiltShiftBands";
    private const string TILT_SHIFT_BLUR = "_TiltShiftBlur";
    private const string SHADOWS_START = "_ShadowsStart";
    private const string SHADOWS_END = "_ShadowsEnd";
    private const string HIGHLIGHTS_START = "_HighlightsStart";
    private const string HIGHLIGHTS_END = "_HighlightsEnd";
    private const string TONE_SHADOWS = "_Shadows";
    private const string TONE_MID_TONES = "_MidTones";
    private const string TONE_HIGHLIGHTS = "_Highlights";

    private Camera cam;

    private GameObject postProCamGo;
    private RenderTexture rTex;

    [Header("ToneMapping")]
    [SerializeField] private ToneMapping toneMap;

    [Header("Color Grading")]
    [SerializeField] private float postExposure;
    [SerializeField, Range(-100, 100)] private float contrast;
    [SerializeField, Range(-100, 100)] private float saturation;

    [Header("Settings")]
    [SerializeField] private float resolutionScale = 1;
    [SerializeField] private Color colorFilter = Color.white;

    [Header("Vignette")]
    [SerializeField] private float vignettePower = 1;
    [SerializeField] private Color vignetteColor = Color.black;

    [Header("Tilt Shift")]
    [SerializeField, Range(0, 1)] private float tiltShiftFade = 1;
    [SerializeField, Range(0, 1)] private float tiltShiftBands = 1;
    [SerializeField] private float tiltShiftBlur = 1;

    [Header("Tone Splitting")]
    [SerializeField, Range(0, 2)] private float shadowsStart = 0;
    [SerializeField, Range(0, 2)] private float shadowsEnd = 0.3f;
    [SerializeField, Range(0, 2)] private float highlightsStart = 0.55f;
    [SerializeField, Range(0, 2)] private float highlightsEnd = 1;
    /// <summary>
    /// HDR colors. SetupPropertiesId converts these three to linear space before passing them,
    /// unlike colorFilter and vignetteColor.
    /// </summary>
    [SerializeField, ColorUsage(true, true)] private Color shadows = Color.white;
    [SerializeField, ColorUsage(true, true)] private Color midTones = Color.white;
    [SerializeField, ColorUsage(true, true)] private Color highlights = Color.white;

    private Material mat;

    /// <summary>
    /// Stays false until Awake has created mat. It guards OnValidate, which can run in the editor
    /// before any material exists.
    /// </summary>
    private bool initialized;

    // IDs
    private int toneMappingId;
    private int postExposureId;
    private int contrastId;
    private int saturationId;
    private int colorFilterId;
    private int vignetteRadiusId;
    private int vignettePowerId;
    private int vignetteColorId;
    private int tiltShiftFadeId;
    private int tiltShiftBandsId;
    private int tiltShiftBlurId;
    private int shadowsStartId;
    private int shadowsEndId;
    private int highlightsStartId;
    private int highlightsEndId;
    private int toneShadowsId;
    private int toneMidTonesId;
    private int toneHighlightsId;

    /// <summary>
    /// True only while the output object exists and is active, that is after Enable and before the
    /// next Disable.
    /// </summary>
    public bool EffectEnabled => postProCamGo != null && postProCamGo.activeSelf;

    private void OnValidate()
    {
        if (!initialized) return;

        SetupPropertiesId();
    }

    private void Awake()
    {
        initialized = false;

        cam = GetComponent<Camera>();

        postProCamGo = new GameObject("PostProcessing Output");
        postProCamGo.transform.position = Vector3.one * 10000;

        Camera newCam = postProCamGo.AddComponent<Camera>();
        // Uses no depth buffer and the ARGB32 format. The size is fixed here, so later changes to
        // screen size or resolutionScale do not resize it.
        rTex = RenderTexture.GetTemporary((int)(cam.pixelWidth * resolutionScale), (int)(cam.pixelHeight * resolutionScale), 0, RenderTextureFormat.ARGB32);

        // From here the source camera draws into rTex instead of the screen.
        cam.targetTexture = rTex;

        Canvas canvas = new GameObject("PostProcessing Canvas").AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = newCam;

        RectTransform rectTransform = new GameObject("PostProcessing Image").AddComponent<RectTransform>();
        RawImage image = rectTransform.gameObject.AddComponent<RawImage>();

        // Zero offsets with anchors 0..1 stretch the image over the whole canvas; position, scale
        // and rotation are reset after parenting.
        rectTransform.transform.SetParent(canvas.transform);
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.localPosition = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.localEulerAngles = Vector3.zero;
        image.texture = rTex;

        Shader stencilCompositionShader = Resources.Load<Shader>(POST_PROCESSING_SHADER_PATH);
        mat = new Material(stencilCompositionShader);

        // The IDs must be cached before SetupPropertiesId, which writes through them.
        GetPorpertiesId();
        SetupPropertiesId();

        image.material = mat;

        initialized = true;

        // Leaves the effect off after setup. targetTexture is cleared, so the source camera draws
        // straight to the screen until Enable is called.
        Disable();
    }

    private void GetPorpertiesId()
    {
        toneMappingId = Shader.PropertyToID(TONE_MAPPING);
        postExposureId = Shader.PropertyToID(POST_EXPOSURE);
        contrastId = Shader.PropertyToID(CONTRAST);
        saturationId = Shader.PropertyToID(SATURATION);
        colorFilterId = Shader.PropertyToID(COLOR_FILTER);

        vignettePowerId = Shader.PropertyToID(VIGNETTE_POWER);
        vignetteColorId = Shader.PropertyToID(VIGNETTE_COLOR);

        tiltShiftFadeId = Shader.PropertyToID(TILT_SHIFT_FADE);
        tiltShiftBandsId = Shader.PropertyToID(TILT_SHIFT_BANDS);
        tiltShiftBlurId = Shader.PropertyToID(TILT_SHIFT_BLUR);

        shadowsStartId = Shader.PropertyToID(SHADOWS_START);
        shadowsEndId = Shader.PropertyToID(SHADOWS_END);
        highlightsStartId = Shader.PropertyToID(HIGHLIGHTS_START);
        highlightsEndId = Shader.PropertyToID(HIGHLIGHTS_END);
        toneShadowsId = Shader.PropertyToID(TONE_SHADOWS);
        toneMidTonesId = Shader.PropertyToID(TONE_MID_TONES);
        toneHighlightsId = Shader.PropertyToID(TONE_HIGHLIGHTS);
    }

    /// <summary>
    /// Copies every inspector value into mat; toneMap is sent as its enum number cast to float.
    /// </summary>
    private void SetupPropertiesId()
    {
        mat.SetFloat(toneMappingId, (float)toneMap);

        mat.SetFloat(postExposureId, postExposure);
        mat.SetFloat(contrastId, contrast);
        mat.SetFloat(saturationId, saturation);
        mat.SetColor(colorFilterId, colorFilter);

        mat.SetFloat(vignettePowerId, vignettePower);
        mat.SetColor(vignetteColorId, vignetteColor);

        mat.SetFloat(tiltShiftFadeId, tiltShiftFade);
        mat.SetFloat(tiltShiftBandsId, tiltShiftBands);
        mat.SetFloat(tiltShiftBlurId, tiltShiftBlur);

        mat.SetFloat(shadowsStartId, shadowsStart);
        mat.SetFloat(shadowsEndId, shadowsEnd);
        mat.SetFloat(highlightsStartId, highlightsStart);
        mat.SetFloat(highlightsEndId, highlightsEnd);
        mat.SetColor(toneShadowsId, shadows.linear);
        mat.SetColor(toneMidTonesId, midTones.linear);
        mat.SetColor(toneHighlightsId, highlights.linear);
    }

    public void Enable()
    {
        postProCamGo.gameObject.SetActive(true);
        // Reassigns rTex because Disable clears it; the texture created in Awake is reused each
        // time.
        cam.targetTexture = rTex;
    }

    public void Disable()
    {
        postProCamGo.gameObject.SetActive(false);
        cam.targetTexture = null;
    }
}
