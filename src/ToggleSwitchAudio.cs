/*
 * Two separate audio switches, one for music and one for effects. Each swaps between an on button
 * object and an off button object, mutes FMOD buses through FModHandler and saves its state to
 * PlayerPrefs. Awake restores both saved states. The public ChangeStateMusic and ChangeStateSfx
 * flip a state and raise its event. Here a true flag means muted: it shows the off button, mutes
 * the buses and stores 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleSwitchAudio : MonoBehaviour
{
    [SerializeField] private RectTransform buttonOffMusic;
    [SerializeField] private RectTransform buttonOnMusic;
    /// <summary>
    /// True means music and video are muted, as set by ToggleMusic.
    /// </summary>
    bool isActiveMusic;

    [SerializeField] private RectTransform buttonOffEffects;
    [SerializeField] private RectTransform buttonOnEffects;
    bool isActiveSfx;
    #region Events

    public delegate void ValueChangedMusic(bool value);
    public delegate void ValueChangedSfx(bool value);

    #endregion
    public event ValueChangedMusic valueChangedMusic;
    public event ValueChangedSfx valueChangedSfx;

    private void Awake()
    {
        InitiMusic();
    }

    /// <summary>
    /// A missing key reads as 0, so a first run unmutes both. A stored value other than 0 or 1
    /// skips both branches, which leaves the flag false with no button or bus update.
    /// </summary>
    private void InitiMusic()
    {              
        var music = PlayerPrefs.GetInt("ToggleMusic");

            if (music == 0)
            {
                ToggleMusic(false);
                isActiveMusic = false;
            }
            if (music == 1)
            {
                ToggleMusic(true);
                isActiveMusic = true;
            }

        var sfx = PlayerPrefs.GetInt("ToggleSfx");

        if (sfx == 0)
        {
            ToggleSfx(false);
            isActiveSfx = false;
        }
        if (sfx == 1)
        {
            ToggleSfx(true);
            isActiveSfx = true;
        }     
    }
    public void ChangeStateMusic()
    {
        // Passing the negated flag means MoveValuesMusic always sees a change, so each call
        // toggles and raises valueChangedMusic.
        MoveValuesMusic(!isActiveMusic);
    }
    private void MoveValuesMusic(bool value)
    {
        if (value != isActiveMusic)
        {
            isActiveMusic = value;

            ToggleMusic(isActiveMusic);

            if (valueChangedMusic != null)
            {
                valueChangedMusic(isActiveMusic);
            }
        }
    }
    private void ToggleMusic(bool activateMusic)
    {
        if (activateMusic)
        {
            // The music and video buses are muted together, the off button is shown and 1 is
            // stored.
            buttonOnMusic.gameObject.SetActive(false);
            buttonOffMusic.gameObject.SetActive(true);
            FModHandler.MuteBus("bus:/MUSIC", true);
            FModHandler.MuteBus("bus:/VIDEOS", true);
            PlayerPrefs.SetInt("ToggleMusic", 1);
        }
        else
        {
            buttonOnMusic.gameObject.SetActive(true);
            buttonOffMusic.gameObject.SetActive(false);
            FModHandler.MuteBus("bus:/MUSIC", false);
            FModHandler.MuteBus("bus:/VIDEOS", false);
            PlayerPrefs.SetInt("ToggleMusic", 0);
        }
    }
    public void ChangeStateSfx()
    {
        // Same flip pattern as music, so each call toggles the effects and raises valueChangedSfx.
        MoveValueSfx(!isActiveSfx);
    }
    private void MoveValueSfx(bool value)
    {
        if (value != isActiveSfx)
        {
            isActiveSfx = value;

            ToggleSfx(isActiveSfx);

            if (valueChangedSfx != null)
            {
                valueChangedSfx(isActiveSfx);
            }
        }
    }
    private void ToggleSfx(bool activeSfx)
    {
        if (activeSfx)
        {
            buttonOnEffects.gameObject.SetActive(false);
            buttonOffEffects.gameObject.SetActive(true);
            // One flag controls both the SFX bus and the ObjetosCiudad bus.
            FModHandler.MuteBus("bus:/SFX", true);
            FModHandler.MuteBus("bus:/ObjetosCiudad", true);
            PlayerPrefs.SetInt("ToggleSfx", 1);
        }
        else
        {
            buttonOnEffects.gameObject.SetActive(true);
            buttonOffEffects.gameObject.SetActive(false);
            FModHandler.MuteBus("bus:/SFX", false);
            FModHandler.MuteBus("bus:/ObjetosCiudad", false);
            PlayerPrefs.SetInt("ToggleSfx", 0);
        }
    }
}
