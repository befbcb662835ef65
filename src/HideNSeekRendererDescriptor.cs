/*
 * Builds the on-screen output of the effect: a material from the given shader, a camera that
 * renders only the UI layer, and a screen-space canvas whose stretched RawImage draws with that
 * material. _Initialized tells the caller whether these objects were created.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideNSeekRendererDescriptor
{
    //Objects within scene
    public Material _RenderMaterial {get; private set;}
    private Canvas _Canvas {get; set;}
    private RawImage _Image {get; set;}
    private Camera _UiCamera {get; set;}

    public bool _Initialized { get; private set; }

    public HideNSeekRendererDescriptor(Shader renderShader)
    {
        // With no shader, nothing is created and _Initialized stays false.
        if(renderShader == null) 
        {
            _Initialized = false;
            return;
        }
        _RenderMaterial = new Material(renderShader);
        _RenderMaterial.name = "TEMP_HideNSeek_Render";

        GameObject renderCamera = new GameObject("renderCamera");

        _UiCamera = renderCamera.AddComponent<Camera>();
        _UiCamera.cullingMask = LayerMask.GetMask("UI");
        // A far plane of 10 keeps the canvas, placed 8 units away, in view.
        _UiCamera.farClipPlane = 10;
        _UiCamera.depth = 0;

        _RenderMaterial = new Material(renderShader);


        GameObject renderUI = new GameObject("renderUI");
        var UILayer = LayerMask.NameToLayer("UI");
        renderUI.layer = UILayer;

        _Canvas = renderUI.AddComponent<Canvas>();
        // A negative sorting order draws this canvas behind canvases left at the default order 0.
        _Canvas.sortingOrder            = -10;
        _Canvas.planeDistance           = 8;
        _Canvas.renderMode              = RenderMode.ScreenSpaceCamera;
        _Canvas.worldCamera             = _UiCamera;

        GameObject renderTarget = new GameObject("renderTarget");
        renderTarget.layer = UILayer;
        renderTarget.transform.SetParent(renderUI.transform);

        RectTransform transform     = renderTarget.AddComponent<RectTransform>();
        transform.localScale        = Vector3.one;

        // Anchors at 0 and 1 with a zero size delta stretch the image over the whole canvas.
        transform.anchorMin         = new Vector2(0f, 0f);
        transform.anchorMax         = new Vector2(1f, 1f);
        transform.sizeDelta         = Vector2.zero;
        // Keeps x and y but sets z to 0 so the image lies on the canvas plane.
        transform.anchoredPosition3D= Vector3.Scale(transform.anchoredPosition3D, new Vector3(1f, 1f, 0f));
     
        _Image  = renderTarget  .AddComponent<RawImage>();
        _Image  .material       = _RenderMaterial;
        // Not a raycast target, so it doesn't swallow clicks meant for other UI.
        _Image  .raycastTarget  = false;

        _Initialized = true;
    }
}
