/*
 * Plays a screen transition each time the object is enabled. It redirects the camera into a render
 * texture, freezes one frame in a RawImage, then feeds that image through the shader every frame,
 * blitting the result back into itself. A first phase changes rotation and scale, and a second
 * phase lowers attenuation. When both phases are done it hides the image, frees its temporary
 * textures, fires onFinish and disables its own GameObject. Time is unscaled, so the effect also
 * runs while the game is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraDisolveTransition : MonoBehaviour
{
    [SerializeField] Shader shader;
    [SerializeField] AudioClip effectClip;
    [SerializeField, Range(2, 10)]
    int sampleCount;
    [SerializeField] float disolveProportion = 1.99f;
    [SerializeField] float angularVelocity;
    [SerializeField] float scaleVelocity = 1f;
    public float rotatedDisolutionDuration;
    public float fadeOutDuration;
    [SerializeField] UnityEngine.UI.RawImage img;
    [SerializeField] float speed;

    Material mat;
    /// <summary>
    /// Built from shader when first needed. OnDisable destroys it, and Unity's null check then
    /// makes the next access build a new one.
    /// </summary>
    Material Mat
    {
        get
        {
            if (mat == null)
            {
                mat = new Material(shader);
            }
            return mat;
        }
    }

    float timer;

    Action onFinish;
    /// <summary>
    /// Adding a handler that is already present, or removing one that is absent, is ignored.
    /// </summary>
    public event Action OnFinish
    {
        add { if (onFinish == null || !onFinish.GetInvocationList().Contains(value)) onFinish += value; }
        remove { if (onFinish != null && onFinish.GetInvocationList().Contains(value)) onFinish -= value; }
    }

    private void OnEnable()
    {
        cam = GetComponent<Camera>();
        if (img == null) gameObject.SetActive(false);

        StartCoroutine(ExecuteTransition());
    }

    // Update is called once per frame
    void Update()
    {

    }

    Camera cam;
    RenderTexture capturedTarget;

    IEnumerator ExecuteTransition()
    {
        img.gameObject.SetActive(true);
        timer = 0;

        RenderTexture cacheTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
        Material m = Mat;

        if (capturedTarget != null) Destroy(capturedTarget);
        RenderTexture currentTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
        capturedTarget = currentTexture;
        cam.targetTexture = currentTexture;
        // Waits until the camera has rendered into currentTexture before copying it.
        yield return new WaitForEndOfFrame();

        Graphics.CopyTexture(currentTexture, cacheTexture);
        img.texture = cacheTexture;

        float angle = 0;
        float scale = 1;

        yield return null;
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);

        bool enteredBands = false;
        while (timer < rotatedDisolutionDuration + fadeOutDuration)
        {
            if (!enteredBands) Graphics.CopyTexture(cacheTexture, rt);
            m.SetTexture("_BuffTex", rt);
            yield return null;

            // Example: with speed 2 at 60 fps, delta is about 0.0083, so both phases last twice as
            // long in real time.
            float delta = Time.unscaledDeltaTime / speed;
            if (timer < rotatedDisolutionDuration)
            {
                angle += delta * angularVelocity;
                scale -= delta * scaleVelocity;
                m.SetFloat("_Rotation", angle);
                m.SetFloat("_Scale", scale);
            }
            else if (timer >= rotatedDisolutionDuration && timer < rotatedDisolutionDuration + fadeOutDuration)
            {
                // Falls linearly from 1 to 0 during the fade. With rotation 1, fade 0.5 and timer
                // 1.25: 1 − 0.25 / 0.5 = 0.5.
                m.SetFloat("_Attenuation", 1 - (timer - rotatedDisolutionDuration) / fadeOutDuration);
            }
            else
            {
                m.SetFloat("_Attenuation", 1);
                m.SetFloat("_WaveLength", 20);
            }

            // Writes the processed frame into cacheTexture, which is the texture the RawImage
            // shows.
            Graphics.Blit(rt, cacheTexture, m);
            m.SetTexture("_BuffTex", cacheTexture);
            timer += delta;
        }
        img.gameObject.SetActive(false);
        img.texture = null;
        Destroy(rt);
        Destroy(cacheTexture);
        if (onFinish != null) onFinish();
        // Disabling itself means the next enable runs the whole transition again.
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        Destroy(Mat);
    }

    private void OnDestroy()
    {
        if (capturedTarget != null) Destroy(capturedTarget);
    }
}
