/*
 * Shows a minigame's start instructions adapted to the platform. On the Windows player or editor
 * it shows the enabled arrow keys and animates one of them; elsewhere it shows a touch hint with a
 * slide or touch animation. Awake caches the animators, arrow images and prompt label. Each
 * OnEnable re-detects the platform and calls Set, which fills the sprite, prompt and instruction
 * texts. testInput lets a caller poll whether the player made an allowed starting input.
 */
using Nore;
using Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InstructionsPanel : MonoBehaviour
{
    [Title("Instructions")]
    [SerializeField]
    Image lateralImage;
    [SerializeField]
    Sprite lateralImageSprite;
    [SerializeField]
    GameObject texts;
    [SerializeField][TextArea]
    string[] instructionsText;
    TextMeshProUGUI[] _texts;

    [Title("Controls")]
    [Header("Arrows to show")]
    [SerializeField]
    GameObject arrows;
    [SerializeField]
    bool up = true;
    [SerializeField]
    bool down = true;
    [SerializeField]
    bool left = true;
    [SerializeField]
    bool right = true;
    [SerializeField]
    bool click = false;
    Image[] arrowsImages;
    Animator arrowsAnimator;
    [Header("Touch")]
    [SerializeField]
    GameObject touch;
    [SerializeField]
    NTouchType touchType;
    Animator touchAnimator;
    [Header("Content")]
    public TextMeshProUGUI content;
    public bool isRunningInWindows { get; set; }

    private void Awake() 
    {
        // Awake runs before the first OnEnable, so these references exist when Set is called.
        touchAnimator = touch.GetComponent<Animator>();
        arrowsAnimator = arrows.GetComponent<Animator>();
        arrowsImages = arrows.GetComponentsInChildren<Image>();
        // Overwrites any inspector assignment with the first TextMeshProUGUI under this object,
        // inactive ones included.
        content = GetComponentInChildren<TextMeshProUGUI>(true);
    }

    private void OnEnable() 
    {
        isRunningInWindows = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
        Set();
    }

    public void Set()
    {
        // Re-read on each Set so text children added or removed in the meantime are picked up.
        _texts = texts.GetComponentsInChildren<TextMeshProUGUI>();
        lateralImage.sprite = lateralImageSprite;
        arrows.SetActive(isRunningInWindows);
        touch.SetActive(!isRunningInWindows);
        content.text = (isRunningInWindows ? "Presiona" : "Toca") + " para empezar";

        if(isRunningInWindows)
        {
            // Indexes follow the image order under arrows: up, down, left, right, then an image
            // whose parent holds the click hint, so at least five Image components are needed.
            arrowsImages[0].gameObject.SetActive(up);
            arrowsImages[1].gameObject.SetActive(down);
            arrowsImages[2].gameObject.SetActive(left);
            arrowsImages[3].gameObject.SetActive(right);
            arrowsImages[4].transform.parent.gameObject.SetActive(click);

            // When click is enabled, no arrow animation is triggered.
            if(!click)
                PlayArrowAnimationByName("Up");
        }
        else 
        {
            touchAnimator.SetTrigger(touchType == NTouchType.Slide ? "Slide" : "Touch");
        }
        SetTexts();
    }

    public void PlayArrowAnimationByName(string animationName)
    {
        string animationAlternative = null;
        // Moves through Up, Right, Down, Left to the first enabled direction. If all four are
        // disabled, nothing plays.
        if(!up && !down && !left && !right)
            return;
        // For example, with up disabled and right enabled, "Up" becomes "Right" and the Right
        // trigger fires; a name outside the four is passed straight to the animator.
        switch (animationName) 
        {
            case "Up":
                if(!up) animationAlternative = "Right";
                break;
            case "Right":
                if(!right)  animationAlternative = "Down";
                break;
            case "Down":
                if(!down) animationAlternative = "Left";
                break;
            case "Left":
                if(!left) animationAlternative = "Up";
                break;
        }
        
        if(animationAlternative != null)
        {
            PlayArrowAnimationByName(animationAlternative);
            return;
        }

        arrowsAnimator.SetTrigger(animationName);
    }

    void SetTexts()
    {
        // Needs instructionsText to have at least as many entries as there are text children,
        // paired by index.
        for (int i = 0; i < _texts.Length; i++)
        {
            _texts[i].gameObject.SetActive(i < _texts.Length);
            if(_texts[i].gameObject.activeSelf)
                _texts[i].text = instructionsText[i];
        }
    }

    public bool testInput 
    { 
        get
        {
            // Returns true on the frame an enabled arrow key goes down, or in Slide mode when the
            // first touch moved more than 0.02 pixels since the last frame, or in Touch mode when
            // the primary mouse button goes down. Arrow keys are checked on every platform.
            if(Input.GetKeyDown(KeyCode.UpArrow) && up) 
                return true;
            if(Input.GetKeyDown(KeyCode.DownArrow) && down) 
                return true;
            if(Input.GetKeyDown(KeyCode.RightArrow) && right) 
                return true;
            if(Input.GetKeyDown(KeyCode.LeftArrow) && left) 
                return true;

            if(touchType == NTouchType.Slide)
                if(Input.touchCount > 0)
                    if(Input.GetTouch(0).deltaPosition.magnitude > 0.02f) 
                        return true;
            
            if(touchType == NTouchType.Touch)
                if(Input.GetMouseButtonDown(0)) 
                    return true;

            return false;
        }
    }
}
