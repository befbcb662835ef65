/*
 * A single persistent loading overlay that fades in while any Rest request is in flight and fades
 * out once all have finished, counting overlapping requests in a static counter fed by Rest's
 * begin and finish events.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
    private static CanvasGroup group;

    private static Animator anim;

    public static LoadingIndicator _Instance;

    private static int requestCant;

    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
            group = GetComponent<CanvasGroup>();
            anim = GetComponentInChildren<Animator>();
            group.alpha = 0f;
            DontDestroyOnLoad(_Instance);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        Rest.OnBeginRequest += Show;
        Rest.OnFinishRequest += Hide;
    }

    private void OnDisable()
    {
        Rest.OnBeginRequest -= Show;
        Rest.OnFinishRequest -= Hide;
    }

    public void Show()
    {
        // Only the first of overlapping requests fades in: two begins then two finishes give
        // counts 1, 2, 1, 0, and the fade-out starts only at 0.
        if (requestCant++ == 0)
        {
            LeanTween.alphaCanvas(group, 1f, 0.25f).setIgnoreTimeScale(true);
            anim.enabled = true;
        }
    }

    public void Hide()
    {
        if (--requestCant == 0)
        {
            LeanTween.alphaCanvas(group, 0f, 0.25f).setIgnoreTimeScale(true).setOnComplete(delegate
            {
                anim.enabled = false;
            });
        }
    }
}
