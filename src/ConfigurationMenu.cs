/*
 * Opens and closes an options panel with a quick vertical-scale tween whenever the Button on this
 * object is clicked. The panel's current Y scale decides the direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationMenu : MonoBehaviour
{
    private const float ANIMATION_DURATION = 0.05f;

    RectTransform options;
    Button btnConfigurations;

    private void Awake()
    {
        options = transform.Q<RectTransform>("Options");
        btnConfigurations = transform.GetComponent<Button>();

        btnConfigurations.onClick.AddListener(ToggleConfiguration);
    }

    private void ToggleConfiguration()
    {
        // A Y scale at or below 0.2 counts as closed, so a panel caught partway through closing
        // reopens on the next click.
        if(options.localScale.y <= .2f)
        {
            options.gameObject.SetActive(true);
            LeanTween.scaleY(options.gameObject, 1f, ANIMATION_DURATION);
        }
        else
        {
            // Deactivation waits for the tween to finish so the panel stays visible while it
            // shrinks.
            LeanTween.scaleY(options.gameObject, 0f, ANIMATION_DURATION).setOnComplete(()=> options.gameObject.SetActive(false));
        }
    }
}
