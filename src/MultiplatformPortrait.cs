/*
 * Sets up the PC side of a scene that holds both PC and mobile roots. It disables the mobile root,
 * moves the MainCamera tag from the mobile camera to the PC camera and publishes the PC canvas to
 * TouchUtils. It then keeps the canvas's UI component and TouchableArea for touch checks.
 */
using Attributes;
using UnityEngine;
using UnityEngine.UI;

public class MultiplatformPortrait : MonoBehaviour
{
    private const string AVAILABLE_CAMERA_TAG = "MultiplatformCamera";
    private const string MAIN_CAMERA_TAG = "MainCamera";

    [Title("PC")]
    [Name(null, 0)]
    [SerializeField] private GameObject pcRoot;

    [Title("Mobile")]
    [Name(null, 0)]
    [SerializeField] private GameObject mobileRoot;

    private RectTransform touchableArea { get;  set; }

    public IMinigameLocalUI UiManager { get; private set; }

    private void Awake()
    {
        TouchUtils.currentCanvas = TransformUtils.Q<Canvas>(pcRoot.transform, "PC Canvas");
        mobileRoot.SetActive(false);
        // Retagging before pcRoot is activated makes Camera.main, which looks up the MainCamera
        // tag, resolve to the PC camera.
        TransformUtils.QTag<Transform>(mobileRoot.transform, MAIN_CAMERA_TAG).gameObject.tag = AVAILABLE_CAMERA_TAG;
        TransformUtils.QTag<Transform>(pcRoot.transform, MAIN_CAMERA_TAG).gameObject.tag = MAIN_CAMERA_TAG;

        pcRoot.SetActive(true);
        UiManager = TouchUtils.currentCanvas.GetComponent<IMinigameLocalUI>();
        touchableArea = TouchUtils.currentCanvas.transform.Q<RectTransform>("TouchableArea");
    }

    private void OnDestroy()
    {
        // Cleared so TouchUtils does not keep a canvas from a destroyed scene.
        TouchUtils.currentCanvas = null;
    }

    public bool GetOnTouchDown()
    {
        return TouchUtils.GetUsableTouchatDown(touchableArea, Camera.main);
    }
}
