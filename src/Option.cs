/*
 * Drives one item button, tracking its availability in a three-state nullable bool: true or false
 * once enabled or disabled, and null while restricted. Enable and Disable switch the button's
 * interactivity and a greyed copy of the sprite. Restrict blacks the item out and stores the prior
 * state, which Unrestrict restores. OnClick reports through the static OnProving and
 * OnClickingRestricted actions, so listeners can react to any option without holding references to
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Personalization;
using Attributes;

public class Option : MonoBehaviour
{
    [HideInInspector]
    public Vector3 localPosition;

    /// <summary>
    /// Must be assigned before any click that passes the availability check, because OnClick
    /// invokes it without a null check.
    /// </summary>
    public Action onClick;
    public static Action<Option> OnProving;
    public static Action<Option> OnClickingRestricted;

    public Inventory.Type type;
    public bool? isAvailable = null;
    public bool? _IsAvailable
    {
        get { return isAvailable; }
    } 

    /// <summary>
    /// The availability that Unrestrict restores.
    /// </summary>
    bool? _IsAvailableBeforeRestrict { get; set; }


    Image img;
    Button btn;

    [Title("Components")]
    public Image sprt;
    public Image unsaturatedSprt;
    public GameObject locked;

    #region Lifecycle
    void Awake()
    {
        // Both are cleared to null, so the item counts as restricted until OnEnable reads the lock
        // state.
        isAvailable = _IsAvailableBeforeRestrict = null;

        localPosition = GetComponent<RectTransform>().localPosition;
        if(img != null)
        { img = GetComponent<Image>(); }
        if(btn != null)
        { btn = GetComponent<Button>(); }
    }

    void OnEnable()
    {
        // Every enable recomputes availability from the lock overlay. A visible lock means
        // unavailable (false), not restricted (null).
        isAvailable = _IsAvailableBeforeRestrict = !locked.activeInHierarchy;
    }
    #endregion

    /// <summary>
    /// Sets the available state of this item to true
    /// </summary>
    public void Enable()
    {
        unsaturatedSprt.sprite = null;
        unsaturatedSprt.gameObject.SetActive(false);

        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        btn.interactable = true;

        isAvailable = true;
        _IsAvailableBeforeRestrict = isAvailable;
    }

    /// <summary>
    /// Sets the available state of this item to false
    /// </summary>
    public void Disable()
    {
        if (img == null)
        {
            img = GetComponent<Image>();
        }
        img.color = new Color(0.5f, 0.5f, 0.5f, 1);
        // The grey copy shows the same sprite as sprt.
        unsaturatedSprt.sprite = sprt.sprite;
        unsaturatedSprt.preserveAspect = true;
        unsaturatedSprt.gameObject.SetActive(true);

        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        btn.interactable = false;

        isAvailable = false;
        _IsAvailableBeforeRestrict = isAvailable;
    }

    /// <summary>
    /// Check if it's available, invokes OnProving action and do the onClick method.
    /// But, if it's not availabe and it's not a skin, will invoke OnClickingRestricted action.
    /// </summary>
    public void OnClick()
    {
        // Skins are forced to available, so a skin click is never refused, even while restricted.
        bool isSkin = type == Inventory.Type.skin;
        if (isSkin)
        { isAvailable = true; }


        // Any non-null state passes, so a disabled (false) item still runs onClick. Only
        // restricted (null) non-skins are refused.
        if (isAvailable != null || isSkin)
        {
            OnProving?.Invoke(this);
            onClick();
            // Unrestrict then overwrites isAvailable with the stored state, so the true forced
            // onto a skin lasts only for this click.
            Unrestrict();
        }
        else { OnClickingRestricted?.Invoke(this); }
    }

    public void Restrict()
    {
        // A second Restrict in a row stores null, so Unrestrict then restores null and the item
        // stays restricted.
        _IsAvailableBeforeRestrict = isAvailable;
        isAvailable = null;

        sprt.color = Color.black;
        unsaturatedSprt.color = Color.black;

        if (img == null)
        {
            img = GetComponent<Image>();
        }
        img.color = Color.white;
    }

    public void Unrestrict()
    {
        if (img == null)
        { img = GetComponent<Image>(); }
        // Reapplies Disable's grey tint to locked non-skins, because Restrict set the image to
        // white.
        if(type != Inventory.Type.skin && locked.activeInHierarchy)
        { img.color = new Color(0.5f, 0.5f, 0.5f, 1); }

        isAvailable = _IsAvailableBeforeRestrict;
        sprt.color = Color.white;
        unsaturatedSprt.color = Color.white;
    }
}
