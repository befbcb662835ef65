/*
 * Wires every serialized menu button so a click moves one shared indicator to it, and exposes
 * log-out and quit calls for the menu. The indicator is squashed flat, made the clicked button's
 * first child, placed below it and scaled back up. All of this runs on unscaled time, so it still
 * animates when the time scale is zero.
 */
using Banners;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class similar to UIPauseMenu that manages the behavior of the interactive
/// menu of a new way, animating the buttons of the menu, moving between categories,
/// etc.
/// </summary>
public class PauseMenuU2 : MonoBehaviour, IConsistencyDependant
{
    [SerializeField]
    private ExtraEventButton[] selectables;
    [SerializeField]
    private RectTransform indicator;

    City.UIManager uIManager;

    private void Awake()
    {
        Init();
        uIManager = FindObjectOfType<City.UIManager>();
    }

    private void Init()
    {
        for (int i = 0; i < selectables.Length; i++)
        {
            // Each iteration declares a fresh local, so every listener captures its own entry
            // rather than the loop variable.
            var ev = selectables[i];
            ev.button.onClick.AddListener(() => MoveIndicator(ev.button.transform));
        }
    }

    private void MoveIndicator(Transform button)
    {
        indicator.LeanScale(new Vector3(0f, 1f, 1f), 0.05f)
            .setIgnoreTimeScale(true)
            .setOnComplete(() =>
            {
                // The indicator is reparented only once it is flat, so it never shows while
                // jumping to the new button.
                indicator.SetParent(button);
                indicator.SetAsFirstSibling();

                indicator.localPosition = new Vector3(0f, -300f, 0f);
                indicator.LeanScale(Vector3.one, 0.05f).setIgnoreTimeScale(true);
            });
    }

    public void CallLogOut()
    {
        City.ExitController.OpenLogOut();
    }

    public void CallQuit()
    {
        City.ExitController.CloseGameWithNotSavedAlert();
    }

    [RuntimeInitializeOnLoadMethod]
    public void ConsistencyCheck()
    {
    }
}
