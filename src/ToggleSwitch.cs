/*
 * Animated on/off switch that mutes or unmutes the music bus through FModHandler and stores its
 * state in PlayerPrefs under ToggleState. Awake restores the saved state without raising an event.
 * Each pointer press flips the state through Toggle, which moves the indicator, tweens three
 * colors, saves the state and raises valueChanged, but only when the state really changes. Every
 * tween ignores time scale, so the switch still animates while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Attributes;

public class ToggleSwitch : MonoBehaviour, IPointerDownHandler
{  
    [Title("Objects toggle")]
    [SerializeField] private RectTransform toggleIndicator;
    [SerializeField] private Image baseToggleImage;
    [SerializeField] private GameObject indicatorOutlineGlow;
    [SerializeField] private Image indicatorOutlineToggle;

    /// <summary>
    /// Taken from toggleIndicator in Awake so its color can be tweened.
    /// </summary>
    private Image toggleIndicatorImage;
    #region Behaviour Variables
    [Title("Behaviour toggle")]
    
    [SerializeField] private bool isOn;

    [SerializeField] private Color onColorBase;
    [SerializeField] private Color onColorToggleIndicator;
    [SerializeField] private Color onColorOutline;

    [SerializeField] private Color offColorBase;
    [SerializeField] private Color offColorToggleIndicator;
    [SerializeField] private Color offColorOutline;    
    #endregion

    [Title("Objects to control")]

    [SerializeField] private AudioSource audioSourceToControl;

    /// <summary>
    /// Duration in seconds shared by the movement and color tweens.
    /// </summary>
    [SerializeField] private float tweenTime = 0.25f;

    /// <summary>
    /// Fixed in Awake at -80 and 80; MoveIndicator tweens the indicator's X to one of them.
    /// </summary>
    private float offX;
    private float onX;

    /// <summary>
    /// Setting IsOn only writes the field; it does not move the indicator, recolor, save or raise
    /// valueChanged.
    /// </summary>
    public bool IsOn { get => isOn; set => isOn = value; }
    public event ValueChanged valueChanged;
    #region Events
    public delegate void ValueChanged(bool value);

    #endregion

    private void Awake()
    {
        toggleIndicatorImage = toggleIndicator.gameObject.GetComponent<Image>();

        offX = -80;
        onX = 80;

        // A missing key reads as 0, so a first run starts off and mutes music. A stored value
        // other than 0 or 1 matches neither branch, so isOn keeps its Inspector value and nothing
        // is animated.
        if (PlayerPrefs.GetInt("ToggleState") == 0)
        {
            SetInitialToggle(false);
            isOn = false;
        }
        if (PlayerPrefs.GetInt("ToggleState") == 1)
        {
            SetInitialToggle(true);
            isOn = true;
        }
    }
    #region Linked with Inspector 
    /// <summary>
    /// Applies a state to the visuals and audio without comparing it to isOn or raising
    /// valueChanged; only Awake calls it.
    /// </summary>
    private void SetInitialToggle(bool value)
    {
        if(value)
        {
            MoveIndicator(true);
            ToggleColor(true);
        }
        else
        {
            MoveIndicator(false);
            ToggleColor(false);
        }       
    }
    private void Toggle(bool value)
    {
        // This guard makes a repeated call with the same value do nothing, so valueChanged fires
        // only on a real change.
        if(value != isOn)
        {
            isOn = value;

            MoveIndicator(isOn);
            ToggleColor(isOn);

            if(valueChanged != null)
            {
                valueChanged(isOn);
            }
        }
    }

    private void ToggleColor(bool value)
    {
        if(value)
        {
            // The glow switches at once while the colors tween. Each onUpdate writes the tweened
            // color straight into its Image.
            indicatorOutlineGlow.gameObject.SetActive(true);
            LeanTween.color(baseToggleImage.gameObject, onColorBase, tweenTime).setOnUpdate((Color col) => baseToggleImage.color = col).setIgnoreTimeScale(true);
            LeanTween.color(toggleIndicatorImage.gameObject, onColorToggleIndicator, tweenTime).setOnUpdate((Color col) => toggleIndicatorImage.color = col).setIgnoreTimeScale(true);
            LeanTween.color(indicatorOutlineToggle.gameObject, onColorOutline, tweenTime).setOnUpdate((Color col) => indicatorOutlineToggle.color = col).setIgnoreTimeScale(true);
        }
        else
        {
            indicatorOutlineGlow.gameObject.SetActive(false);
            LeanTween.color(baseToggleImage.gameObject, offColorBase, tweenTime).setOnUpdate((Color col) => baseToggleImage.color = col).setIgnoreTimeScale(true);
            LeanTween.color(toggleIndicatorImage.gameObject, offColorToggleIndicator, tweenTime).setOnUpdate((Color col) => toggleIndicatorImage.color = col).setIgnoreTimeScale(true);
            LeanTween.color(indicatorOutlineToggle.gameObject, offColorOutline, tweenTime).setOnUpdate((Color col) => indicatorOutlineToggle.color = col).setIgnoreTimeScale(true);
        }
    }

    private void MoveIndicator(bool value)
    {
        if (value)
        {
            LeanTween.moveX(toggleIndicator, onX, tweenTime).setIgnoreTimeScale(true);
            // Side effects sit here rather than in Toggle, so both the startup restore and user
            // presses set the music mute and rewrite ToggleState: on unmutes and stores 1, off
            // mutes and stores 0.
            FModHandler.MuteBus("bus:/MUSIC", false);
            PlayerPrefs.SetInt("ToggleState", 1);
        }
        else
        {
            LeanTween.moveX(toggleIndicator, offX, tweenTime).setIgnoreTimeScale(true);
            FModHandler.MuteBus("bus:/MUSIC", true);
            PlayerPrefs.SetInt("ToggleState", 0);
        }
    }
    #endregion

    /// <summary>
    /// Any pointer press on this object flips the state; there is no drag or release check.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Toggle(!isOn);
    }
}
