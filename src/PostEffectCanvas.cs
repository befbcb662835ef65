/*
 * On Awake it adds a screen-space-camera Canvas to its own object with an empty, stretched
 * Container child. It then creates one stretched RectTransform child for each configured effect,
 * named after that effect's shader.
 */
using UnityEngine;
using UnityEngine.UI;

public class PostEffectCanvas : MonoBehaviour
{
    [SerializeField]
    private PhysicalPostEffect[] effects;

    [SerializeField]
    private int orderInLayer;

    private Canvas canvas;

    private void Awake()
    {
        // The local variable and the canvas field are both set to null here, so the check passes
        // and a new Canvas is added on every Awake.
        Canvas canvasParent = canvas = null;
        if (!canvasParent)
        {
            GenerateCanvas();
        }

        for (var i = 0; i < effects.Length; i++)
        {
            // Earlier effects sit farther along z: with three effects the offsets are 0.3, 0.2 and
            // 0.1.
            CreateRawImage((effects.Length - i) / 10f, effects[i]);
        }
    }

    private void GenerateCanvas()
    {
        canvas = gameObject.AddComponent<Canvas>();
        canvas.sortingOrder = orderInLayer;
        canvas.renderMode = RenderMode.ScreenSpaceCamera;

        var container = new GameObject("Container").AddComponent<RectTransform>();
        container.SetParent(canvas.transform);
        container.offsetMin = Vector2.zero;
        container.offsetMax = Vector2.zero;
        container.position = Vector3.zero;
    }

    private void CreateRawImage(float zPlane, PhysicalPostEffect fx)
    {
        // Offsets of zero stretch the child to its parent's rect; only its z position differs from
        // one effect to the next.
        var rawImage = new GameObject(fx.name).AddComponent<RectTransform>();
        rawImage.SetParent(canvas.transform);
        rawImage.offsetMin = Vector2.zero;
        rawImage.offsetMax = Vector2.zero;
        rawImage.position = Vector3.zero + Vector3.forward * zPlane;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
