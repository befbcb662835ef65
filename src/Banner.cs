/*
 * Displays a robot tip pop-up in one of three panels (little, big or error). It picks a pose
 * sprite, sets the text and scales the panel in with LeanTween, ignoring the game's time scale.
 * When the pop-in finishes, its callback fires the one-shot open subscribers and sets
 * isFullyOpened; CloseBanner does nothing until that flag is set. Closing shrinks all three
 * panels, waits for the shrink to end, then clears IsOpen and fires the close subscribers. The
 * isLast flag links a chain of messages: it picks the close or next button, decides whether
 * closing releases the UI focus, and whether the input blocker is hidden afterwards.
 */
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Banner : MonoBehaviour, ICharacterSuscribe
{
    [Attributes.Title("LittlePanel")]
    [SerializeField] RectTransform imageContainerLittle;
    [SerializeField] Image imageRobot;
    [SerializeField] TMPro.TextMeshProUGUI messageTxtLittle;
    [SerializeField] GameObject closeBtnLittle;
    [SerializeField] GameObject nextBtnLittle;

    [Attributes.Title("BigPanel")]
    [SerializeField] RectTransform imageContainerBig;
    [SerializeField] Image imageRobotBig;
    [SerializeField] TMPro.TextMeshProUGUI messageTxtBig;
    [SerializeField] GameObject closeBtnBig;
    [SerializeField] GameObject nextBtnBig;

    [Attributes.Title("Error PC")]
    [SerializeField] RectTransform imageContainerPC;
    [SerializeField] Image imageRobotPC;
    [SerializeField] TMPro.TextMeshProUGUI messageTxtPC;
    [SerializeField] GameObject blackPanel;
    [SerializeField] Color activeColor;
    [SerializeField] Color unactiveColor;

    [Attributes.Title("General")]
    [SerializeField] Sprite[] spritesRobotPoses;
    [SerializeField] float timetoHide;
    [SerializeField] GameObject blocker;
    [SerializeField] AnimationCurve curveEnablePopUp;
    [SerializeField] AnimationCurve curveDisablePopUp;
    [SerializeField] float tweenTime;

    RectTransform rect;
    /// <summary>
    /// Filled on the first ToggleBtns call only, so Button components added under this object later
    /// are never toggled.
    /// </summary>
    Button[] buttons;

    bool calledMaked = false;
    /// <summary>
    /// True when this message ends a chain. ShowMessage clears it when unfocus is false, and
    /// CloseBanner can set it to true.
    /// </summary>
    bool isLast = false;
    /// <summary>
    /// Copied from the isLast argument before unfocus can clear this.isLast. Example: isLast true
    /// with unfocus false shows the close button and skips releasing focus on close, yet still
    /// hides the blocker.
    /// </summary>
    bool desactivateBlocker = false;
    /// <summary>
    /// Set only by the pop-in completion callbacks and cleared by ShowMessage and
    /// HideMessageCoroutine, so it is true only while a panel is fully open.
    /// </summary>
    bool isFullyOpened = false;

    public System.Action onCloseBanner;
    /// <summary>
    /// The accessors ignore a handler that is already in the invocation list, and ignore removal of
    /// one that is absent. The public field can still be assigned directly, which bypasses that
    /// check. Close handlers are not cleared after firing, so they run on every close.
    /// </summary>
    public event System.Action OnCloseBanner
    {
        add { if (onCloseBanner == null || !onCloseBanner.GetInvocationList().Contains(value)) onCloseBanner += value; }
        remove { if (onCloseBanner != null && onCloseBanner.GetInvocationList().Contains(value)) onCloseBanner -= value; }
    }

    /// <summary>
    /// Each open callback sets this to null after invoking it, so a subscriber runs only on the
    /// next completed pop-in.
    /// </summary>
    public System.Action onOpenBanner;
    public event System.Action OnOpenBanner
    {
        add { if (onOpenBanner == null || !onOpenBanner.GetInvocationList().Contains(value)) onOpenBanner += value; }
        remove { if (onOpenBanner != null && onOpenBanner.GetInvocationList().Contains(value)) onOpenBanner -= value; }
    }

    /// <summary>
    /// Raised at the start of every ShowMessage, before any state changes.
    /// </summary>
    public static System.Action OnStaticOpen;

    /// <summary>
    /// Stays true from ShowMessage until HideMessageCoroutine has waited out the shrink, not just
    /// until CloseBanner is called.
    /// </summary>
    public static bool IsOpen { get; private set; }

    #region Suscribe
    public System.Action OnActiveMovement { get; set; }
    public System.Action OnUnactiveMovement { get; set; }
    #endregion

    /// <summary>
    /// El singleton es para hacer comprobación mediante _instance. No hacer su uso nojoda
    /// </summary>
    static Banner instance;

    /// <summary>
    /// Resolved once: first by a scene search, then by instantiating the Banner prefab from
    /// Resources. The result is cached in the static field.
    /// </summary>
    public static Banner _Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Banner>();

                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<GameObject>("Prefabs/Banner")).GetComponent<Banner>();
                }
            }

            return instance;
        }
    }

    public void ShowMessage(string message, TypePose typePose, BannerType bannerType = BannerType.Little, bool isLast = true, bool autoClose = true, bool unfocus = true)
    {
        // Cancels a pending CloseAutomatic or a hide in progress. A hide stopped during its wait
        // never fires onCloseBanner and never hides the blocker.
        StopAllCoroutines();

        OnStaticOpen?.Invoke();
        isFullyOpened = false;
        IsOpen = true;

        this.isLast = isLast;
        desactivateBlocker = isLast;

        // CloseBanner disables every button, so they must be re-enabled for the new message.
        ToggleBtns(true);
        ManageBtns(bannerType);

        // Runs after ManageBtns, so the buttons still follow the isLast argument while closing
        // treats the banner as not last.
        if (!unfocus) this.isLast = false;

        FModHandler.Play("event:/UserInteface/TipRobot");

        // Expects a CanvasScaler on this same GameObject; each banner type sets its own scaling
        // mode.
        CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
        switch (bannerType)
        {
            case BannerType.Big:
                // Big and Error map the poses to sprite indices 0 to 9, so spritesRobotPoses needs
                // at least ten entries. A pose that is not listed keeps the previous sprite.
                switch (typePose)
                {
                    case TypePose.sad:
                        imageRobotBig.sprite = spritesRobotPoses[0];
                        break;
                    case TypePose.happy:
                        imageRobotBig.sprite = spritesRobotPoses[1];
                        break;
                    case TypePose.thinking:
                        imageRobotBig.sprite = spritesRobotPoses[2];
                        break;
                    case TypePose.instruction1:
                        imageRobotBig.sprite = spritesRobotPoses[3];
                        break;
                    case TypePose.instruction2:
                        imageRobotBig.sprite = spritesRobotPoses[4];
                        break;
                    case TypePose.planta:
                        imageRobotBig.sprite = spritesRobotPoses[5];
                        break;
                    case TypePose.devoradores:
                        imageRobotBig.sprite = spritesRobotPoses[6];
                        break;
                    case TypePose.moneda:
                        imageRobotBig.sprite = spritesRobotPoses[7];
                        break;
                    case TypePose.towerBox:
                        imageRobotBig.sprite = spritesRobotPoses[8];
                        break;
                    case TypePose.personalization:
                        imageRobotBig.sprite = spritesRobotPoses[9];
                        break;
                }

                messageTxtBig.text = message;
                blocker.SetActive(true);
                canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
                // Ignoring time scale lets the pop-in play while the game is paused. Closing is
                // accepted only once this tween completes.
                LeanTween.scale(imageContainerBig, Vector3.one, tweenTime).setEase(curveEnablePopUp).setIgnoreTimeScale(true).setOnComplete(() =>
                {
                    onOpenBanner?.Invoke();
                    onOpenBanner = null;
                    isFullyOpened = true;
                });
                // Only the big banner uses autoClose; little and error banners stay open until
                // CloseBanner is called.
                if (autoClose) StartCoroutine(CloseAutomatic());

                break;
            case BannerType.Little:
                // The little panel has no case for planta, moneda, towerBox or personalization.
                // Those and any other unlisted pose fall back to index 2, the same sprite as
                // thinking.
                switch (typePose)
                {
                    case TypePose.sad:
                        imageRobot.sprite = spritesRobotPoses[0];
                        break;
                    case TypePose.happy:
                        imageRobot.sprite = spritesRobotPoses[1];
                        break;
                    case TypePose.thinking:
                        imageRobot.sprite = spritesRobotPoses[2];
                        break;
                    case TypePose.instruction1:
                        imageRobot.sprite = spritesRobotPoses[3];
                        break;
                    case TypePose.instruction2:
                        imageRobot.sprite = spritesRobotPoses[4];
                        break;
                    case TypePose.devoradores:
                        imageRobot.sprite = spritesRobotPoses[6];
                        break;
                    default:
                        imageRobot.sprite = spritesRobotPoses[2];
                        break;
                }

                messageTxtLittle.text = message;
                blocker.SetActive(true);
                canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
                LeanTween.scale(imageContainerLittle, Vector3.one, tweenTime).setEase(curveEnablePopUp).setIgnoreTimeScale(true).setOnComplete(() =>
                {
                    onOpenBanner?.Invoke();
                    onOpenBanner = null;
                    isFullyOpened = true;
                });
                break;
            case BannerType.Error:
                switch (typePose)
                {
                    case TypePose.sad:
                        imageRobotPC.sprite = spritesRobotPoses[0];
                        break;
                    case TypePose.happy:
                        imageRobotPC.sprite = spritesRobotPoses[1];
                        break;
                    case TypePose.thinking:
                        imageRobotPC.sprite = spritesRobotPoses[2];
                        break;
                    case TypePose.instruction1:
                        imageRobotPC.sprite = spritesRobotPoses[3];
                        break;
                    case TypePose.instruction2:
                        imageRobotPC.sprite = spritesRobotPoses[4];
                        break;
                    case TypePose.planta:
                        imageRobotPC.sprite = spritesRobotPoses[5];
                        break;
                    case TypePose.devoradores:
                        imageRobotPC.sprite = spritesRobotPoses[6];
                        break;
                    case TypePose.moneda:
                        imageRobotPC.sprite = spritesRobotPoses[7];
                        break;
                    case TypePose.towerBox:
                        imageRobotPC.sprite = spritesRobotPoses[8];
                        break;
                    case TypePose.personalization:
                        imageRobotPC.sprite = spritesRobotPoses[9];
                        break;
                }

                messageTxtPC.text = message;
                blocker.SetActive(true);
                // The error panel matches between width (0) and height (1) at 0.6, which leans
                // toward height, instead of using Expand.
                canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                canvasScaler.matchWidthOrHeight = 0.6f;
                LeanTween.scale(imageContainerPC, Vector3.one, tweenTime).setEase(curveEnablePopUp).setIgnoreTimeScale(true).setOnComplete(()=>
                {
                    onOpenBanner?.Invoke();
                    onOpenBanner = null;
                    isFullyOpened = true;
                }); ;
                // Fades the backdrop to activeColor alongside the pop-in; HideMessageCoroutine
                // fades it back.
                LeanTween.color(blackPanel.transform as RectTransform, activeColor, tweenTime).setIgnoreTimeScale(true);
                break;
        }

        // Error banners never take UI focus. Other types take it only when the game is not paused
        // and a FocusObjectUI instance exists.
        if (bannerType != BannerType.Error && !MonoBehaviourSingleton<PauseGameManager>.Instance.paused && City.FocusObjectUI.instance != null)
        {
            City.FocusObjectUI.instance.FocusUI(true);
        }

    }

    void ToggleBtns(bool interactuable)
    {
        if (buttons == null)
            buttons = GetComponentsInChildren<Button>();

        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = interactuable;
    }

    /// <summary>
    /// The error type falls through to default and leaves its buttons as they were.
    /// </summary>
    void ManageBtns(BannerType bannerType)
    {
        switch (bannerType)
        {
            case BannerType.Little:
                if (closeBtnLittle) closeBtnLittle.SetActive(isLast); //Boton de cerrar => cuando puedes cerrar el banner
                if (nextBtnLittle) nextBtnLittle.SetActive(!isLast); //Boton de pasar => se utiliza cuando hay DOS avisos seguidos y lo desactivo al cerrar el primero
                break;
            case BannerType.Big:
                if (closeBtnBig) closeBtnBig.SetActive(isLast);
                if (nextBtnBig) nextBtnBig.SetActive(!isLast);
                break;
            default:
                break;
        }
    }

    IEnumerator CloseAutomatic()
    {
        // Uses a realtime wait so the countdown continues while the game is paused. If tweenTime
        // is longer than 3 s, the pop-in has not finished yet and CloseBanner returns without
        // closing.
        yield return new WaitForSecondsRealtime(3); //La clase tutorial me ha pedido que el tiempo no se pause.

        CloseBanner();
    }
    /// <summary>
    /// A close before the pop-in finishes is ignored and leaves the buttons usable. Passing isLast
    /// true can promote a chained banner to last, but never demotes one.
    /// </summary>
    public void CloseBanner(bool isLast = false)
    {
        if (!isFullyOpened) return;

        ToggleBtns(false);

        if (!this.isLast) this.isLast = isLast;

        // Focus is released only for the last message of a chain, so the UI stays focused between
        // chained banners.
        if (this.isLast && !MonoBehaviourSingleton<PauseGameManager>.Instance.paused && City.FocusObjectUI.instance != null)
        {
            City.FocusObjectUI.instance.UnFocusUI(true);
        }

        StartCoroutine(HideMessageCoroutine());
    }

    /// <summary>
    /// All three containers shrink, whatever type was shown, so panels that were not shown just
    /// stay at zero. The backdrop fades in half the shrink time.
    /// </summary>
    IEnumerator HideMessageCoroutine()
    {
        LeanTween.scale(imageContainerLittle, Vector3.zero, tweenTime * 0.7f).setEase(curveDisablePopUp).setIgnoreTimeScale(true);
        LeanTween.scale(imageContainerBig, Vector3.zero, tweenTime * 0.7f).setEase(curveDisablePopUp).setIgnoreTimeScale(true);
        LeanTween.scale(imageContainerPC, Vector3.zero, tweenTime * 0.7f).setEase(curveDisablePopUp).setIgnoreTimeScale(true);
        LeanTween.color(blackPanel.transform as RectTransform, unactiveColor, (tweenTime * 0.7f) / 2).setIgnoreTimeScale(true);
        // Cleared at once so that repeated CloseBanner calls during the shrink return early.
        isFullyOpened = false;

        yield return new WaitForSecondsRealtime(tweenTime * 0.7f);

        // For a chained message the blocker stays active, so input stays blocked until the next
        // ShowMessage or a DesactiveBlocker call.
        if (desactivateBlocker)
        {
            blocker.SetActive(false);
        }

        IsOpen = false;

        onCloseBanner?.Invoke();
    }

    /// <summary>
    /// Hides the blocker directly, regardless of desactivateBlocker. Does nothing if the blocker is
    /// unassigned.
    /// </summary>
    public void DesactiveBlocker()
    {
        if (blocker)
            blocker.SetActive(false);
    }
}
