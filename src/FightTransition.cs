/*
 * Freezes one camera frame and plays a full-screen shader transition over it. SetupEffect renders
 * the camera once into a temporary 1280x720 texture and shows it through a material on a
 * high-order overlay canvas. PlayTransition then drives the material's float properties from
 * curves over duration / speed seconds. CleanupEffect destroys the canvas and material and
 * releases the texture. ExecuteTransition runs these three steps in that order, so mat exists
 * before the curves are applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class FightTransition : MonoBehaviour
{
    const string SHADER_PATH = "DevourerFightTransition";

    Camera cam;

    [SerializeField]
    float duration;
    [SerializeField]
    float speed;
    [SerializeField]
    List<NamedCurve> curves;

    Material mat;
    GameObject setup;
    Texture matTexture;

	private void Awake() {
		cam = GetComponent<Camera>();
	}

	public void Play()
    {
        StartCoroutine(ExecuteTransition());
    }

    public IEnumerator ExecuteTransition()
    {
        yield return StartCoroutine(SetupEffect());
        yield return StartCoroutine(PlayTransition());
        CleanupEffect();
    }

    IEnumerator SetupEffect()
    {
		Shader shader = Resources.Load<Shader>(SHADER_PATH);

		mat = new Material(shader);
        RenderTexture rtex = RenderTexture.GetTemporary(1280, 720, 0, RenderTextureFormat.ARGB32);
        matTexture = rtex;
        cam.targetTexture = rtex;
        // Waiting for the end of the frame lets the camera render once into rtex. Clearing
        // targetTexture afterwards returns the camera to the screen while the captured frame stays
        // in the texture.
        yield return new WaitForEndOfFrame();
        cam.targetTexture = null;
        mat.SetTexture("_MainTex", matTexture);
        GameObject canvasObject = new GameObject("Transition Effect");
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvas.worldCamera = cam;
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.planeDistance = 10;
        // Sorting order 1000 draws this canvas above overlay canvases with lower orders.
        canvas.sortingOrder = 1000;
        GameObject go = new GameObject("Transition Render Target");
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.parent = canvas.transform;
        rect.localScale = Vector3.one;
        rect.localPosition = Vector3.zero;
        // Zero-to-one anchors with a zero sizeDelta stretch the image over the whole canvas.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        RawImage rawImage = go.AddComponent<RawImage>();
        rawImage.material = mat;
        setup = canvasObject;
    }

    void CleanupEffect()
    {
        if (setup != null) Destroy(setup);
        if (mat != null) Destroy(mat);
        // A texture from GetTemporary is given back with ReleaseTemporary rather than destroyed.
        if (matTexture is RenderTexture temporaryRenderTexture) RenderTexture.ReleaseTemporary(temporaryRenderTexture);
        else if (matTexture != null) Destroy(matTexture);
    }

    IEnumerator PlayTransition()
    {
        // The total time is duration / speed; for example, duration 2 and speed 4 give 0.5 s, so
        // time / 0.5 runs from 0 up to 1. The loop ends once time passes the total, so the last
        // sampled value can fall short of exactly 1.
        for (float time = 0; time <= duration / speed; time += Time.deltaTime)
        {
            foreach (NamedCurve namedCurve in curves)
            {
                mat.SetFloat(namedCurve.propertyName, namedCurve.curve.Evaluate(time / (duration / speed)));
            }
            yield return null;
        }
        // After the loop, every property is reset to its curve's starting value.
        foreach (NamedCurve namedCurve in curves)
        {
            mat.SetFloat(namedCurve.propertyName, namedCurve.curve.Evaluate(0));
        }
    }
}

[System.Serializable]
public class NamedCurve
{
    public string propertyName;
    public AnimationCurve curve;
}
