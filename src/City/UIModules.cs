/*
 * Drives three city UI modules copied from inspector-set prototypes: the configuration and friends
 * panels, toggled through ToggleGeneral, and the lighthouse light bar. Each constructor copies a
 * prototype's serialized fields into a new instance tied to the given UIManager. The panel modules
 * also subscribe ToggleObject to a UIManager event, which then toggles their own panel. The light
 * bar holds an amount in bar units. Setting _LightAmount replays each bar's fill as a sequential
 * LeanTween sequence, raises OnBarFull and saves the total to GameData when the last tween ends.
 * AddLightAmount adds an eighth of a bar, sometimes only after a cinematic.
 */
using System;
using UnityEngine.UI;
using Attributes;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;
using City;
using Cinemachine;
using UnityEngine.Networking;
using UnityEngine.Video;
using UnityEngine.Events;
using FMODUnity;
using Banners;
using Personalization;

namespace City
{
    [Serializable]
    public class ConfigurationUIModule : ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] private bool useConfiguration = false;
        [SerializeField] private UnityEngine.RectTransform configurationPanel;
        [SerializeField] private UnityEngine.UI.Button openConfigurationBtn;
        [SerializeField] private UnityEngine.UI.Button closeConfigurationBtn;
        [SerializeField] private GameObject pausePanel;


        // PROPERTIES
        public RectTransform ConfigurationPanel { get { return this.configurationPanel; } }
        public Button _OpenConfigurationBtn { get { return this.openConfigurationBtn; } }
        public Button _CloseConfigurationBtn { get { return this.closeConfigurationBtn; } }
        public bool UseConfiguration { get { return this.useConfiguration; } }


        // CONSTRUCTORS
        public ConfigurationUIModule(FocusObjectUI _focusObject, UIManager _uiManager, ConfigurationUIModule serializedData)
        : base(_focusObject, _uiManager)
        {
            // The serialized instance only carries inspector values; this copy is the live module,
            // and the copied object references are shared with it, not duplicated.
            this.useConfiguration = serializedData.useConfiguration;
            this.configurationPanel = serializedData.configurationPanel;
            this.openConfigurationBtn = serializedData.openConfigurationBtn;
            this.closeConfigurationBtn = serializedData.closeConfigurationBtn;
            this.pausePanel = serializedData.pausePanel;

            // After this, raising OnConfigurationOpen toggles the configuration panel; the event
            // keeps a reference to this module for as long as it stays subscribed.
            _uiManager.OnConfigurationOpen += this.ToggleObject;
        }

        // METHODS
        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            // The passed panel is discarded, so every caller, the event included, toggles
            // configurationPanel.
            panelToToggle = this.configurationPanel;
            base.ToggleObject(panelToToggle, ignoreTimeScale, activeBackground, unactiveBackground);
        }
        public override void ToggleObject()
        {
            // The parameterless form ignores time scale and passes false for both background
            // flags.
            this.ToggleObject(this.configurationPanel, true, false, false);
        }
        public override void OutOpenObject()
        {
            base.OutOpenObject();
            // The pause panel is hidden while configuration is open and shown again in
            // OutCloseObject, so this module never shows both at once.
            this.pausePanel.SetActive(false);
        }
        public override void OutCloseObject()
        {
            base.OutCloseObject();
            this.pausePanel.SetActive(true);
        }

        // CONSISTENCY
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck() {}
    }

    [Serializable]
    public class FriendsUIModule : ToggleGeneral, IConsistencyDependant
    {
        [SerializeField] private bool useFriends = false;
        [SerializeField] private UnityEngine.RectTransform friendsPanel;
        [SerializeField] private UnityEngine.UI.Button openFriendsPanelBtn;
        [SerializeField] private UnityEngine.UI.Button closeFriendsPanelBtn;


        // PROPERTIES
        public bool _UseFriends { get { return this.useFriends; } set { this.useFriends = value; } }
        /// <summary>
        /// Both ToggleObject overloads read this field, so replacing the panel here changes what
        /// gets toggled.
        /// </summary>
        public RectTransform _FriendsPanel { get { return this.friendsPanel; } set { this.friendsPanel = value; } }
        public Button _OpenFriendsPanelBtn { get { return this.openFriendsPanelBtn; } set { this.openFriendsPanelBtn = value; } }
        public Button _CloseFriendsPanelBtn { get { return this.closeFriendsPanelBtn; } set { this.closeFriendsPanelBtn = value; } }


        // CONSTRUCTORS
        public FriendsUIModule(FocusObjectUI _focusObject, UIManager _uiManager, FriendsUIModule serializedData)
        : base(_focusObject, _uiManager)
        {
            this.useFriends = serializedData.useFriends;
            this.friendsPanel = serializedData.friendsPanel;
            this.openFriendsPanelBtn = serializedData.openFriendsPanelBtn;
            this.closeFriendsPanelBtn = serializedData.closeFriendsPanelBtn;

            // After this, raising OnTurnFriends toggles the friends panel, whatever panel the
            // event passes.
            _uiManager.OnTurnFriends += this.ToggleObject;
        }

        // METHODS
        public override void ToggleObject(RectTransform panelToToggle, bool ignoreTimeScale, bool activeBackground = true, bool unactiveBackground = true)
        {
            panelToToggle = this.friendsPanel;
            base.ToggleObject(panelToToggle, ignoreTimeScale, activeBackground, unactiveBackground);
        }
        public override void ToggleObject()
        {
            this.ToggleObject(this.friendsPanel, true, false, false);
        }
        public override void OutOpenObject()
        {
            base.OutOpenObject();
            // Opening friends pauses through FocusObjectUI and OutCloseObject undoes it, so each
            // close lifts the pause of one open.
            FocusObjectUI.FocusUIPause();
        }
        public override void OutCloseObject()
        {
            base.OutCloseObject();
            FocusObjectUI.UnFocusUIPause();
        }

        // CONSISTENCY
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck() {}
    }

    [Serializable]
    public class FillBarUIModule : IConsistencyDependant
    {
        // CONSTANTS
        private const float COMPLETE_BAR_DURATION = 2.5f;
        /// <summary>
        /// One step is an eighth of a bar (0.125). Being a power of two, it sums exactly in float,
        /// so eight steps reach exactly 1.0.
        /// </summary>
        private float LIGHT_AMOUNT_TO_ADD { get { return 2 * .0625f; } }


        // ATTRIBUTES
        [SerializeField] private bool useFillBar;
        [SerializeField] private bool oneKillToFillLighthouse;
        [SerializeField] private Image[] lightBars;
        [SerializeField] private ManagerCinematics managerCinematics;
        /// <summary>
        /// Set from outside; UnfillLightBar acts only while it is true and then clears it.
        /// </summary>
        [HideInInspector] public bool hasToUnfill = false;
        /// <summary>
        /// Set by AddLightAmount and cleared when the final fill tween completes; while set, a
        /// first-bar fill animates only the last step.
        /// </summary>
        private bool fillingFromDevourer = false;
        /// <summary>
        /// Static, so it is shared by every instance. The constructor and the end of each
        /// AddLightAmount reset it to true, so clearing it suppresses the cinematic for one call
        /// only.
        /// </summary>
        public static bool canShowVideo = true;


        // PROPERTIES
        public bool UseFillBar { get { return useFillBar; } }
        private UIManager uiMananager;
        /// <summary>
        /// Holds the part drawn on the last bar, not the total: after setting 2.5 with three bars
        /// it is 0.5.
        /// </summary>
        public float _CurrentLightAmount { get; private set; }
        /// <summary>
        /// The total in bar units, except during a fill, when it holds the remainder until the
        /// final tween adds the full-bar count back.
        /// </summary>
        private float lightAmount = 0;
        public float _LightAmount
        {
            get
            {
                return this._CurrentLightAmount;
            }
            set
            {
                int barIndex = 0;
                bool isABarFull = false;
                LTSeq sequence = LeanTween.sequence(true);

                // With at least one bar, clamping to [0, bar count] keeps barIndex in range: the
                // loop stops once the remainder is at most 1, so it ends at count - 1 or lower.
                lightAmount = Mathf.Clamp(value, 0, lightBars.Length);

                // Every bar is redrawn from empty, so each set replays the whole fill, not just
                // the change.
                for (int i = 0; i < lightBars.Length; i++)
                {
                    lightBars[i].fillAmount = 0;
                }
                // Each whole unit beyond the last bar's share queues a 0 to 1 tween of 1.25 s on
                // the next bar. With three bars and 2.5, bars 0 and 1 are queued full and 0.5 is
                // left for bar 2. A remainder of exactly 1 is not queued here; the final tween
                // draws it.
                while (lightAmount > 1 && lightBars.Length > barIndex)
                {
                    GameObject bar = lightBars[barIndex].gameObject;
                    float duration = COMPLETE_BAR_DURATION / 2;

                    lightAmount--;
                    sequence.append(LeanTween.value(
                        bar,
                        0,
                        1,
                        duration
                    ).setOnUpdate((float delta) =>
                    {
                        bar.GetComponent<Image>().fillAmount = delta;
                    }).setOnComplete(() =>
                    {
                        // isABarFull is shared by all tweens of one set, so OnBarFull fires for
                        // the first full bar only, and the final tween then skips its own call.
                        if (!isABarFull)
                        {
                            isABarFull = true;
                            this.uiMananager.OnBarFull?.Invoke();
                        }
                    }));
                    barIndex++;
                }
                this._CurrentLightAmount = lightAmount;
                LeanTween.cancel(lightBars[barIndex].gameObject);
                if (!LeanTween.isTweening(lightBars[barIndex].gameObject))
                {
                    sequence.append(LeanTween.value(
                        lightBars[barIndex].gameObject,
                        (fillingFromDevourer && barIndex <= 0)? lightAmount - this.LIGHT_AMOUNT_TO_ADD: 0,
                        lightAmount,
                        COMPLETE_BAR_DURATION / (lightAmount < 1 ? 1 : 2)
                    ).setOnUpdate((float delta) =>
                    {
                        lightBars[barIndex].fillAmount = delta;
                    }).setOnComplete(() => 
                    {
                        this.fillingFromDevourer = false;
                        // Adds back the full bars the loop counted, turning the remainder into the
                        // total again: 0.5 + 2 gives 2.5, and that is what gets saved.
                        lightAmount += barIndex;
                        // A total above 0.875 counts as a full bar when no queued bar has already
                        // raised the event.
                        if (lightAmount > 1 - this.LIGHT_AMOUNT_TO_ADD && !isABarFull) this.uiMananager.OnBarFull?.Invoke();
                        GameData.Current._LightAmount = lightAmount;
                        GameData.Save();
                    }));
                }
            }
        }


        // CONSTRUCTORS
        public FillBarUIModule(UIManager _uiManager, FillBarUIModule serializedData)
        {
            this.uiMananager = _uiManager;
            this.lightBars = serializedData.lightBars;
            this.useFillBar = serializedData.useFillBar;
            this.managerCinematics = serializedData.managerCinematics;
            this.oneKillToFillLighthouse = serializedData.oneKillToFillLighthouse;
            this.hasToUnfill = false;
            this.fillingFromDevourer = false;
            canShowVideo = true;

            // Must come after the copies above, since the setter reads lightBars and uiMananager.
            // It redraws the saved amount, and its completion saves the amount back.
            this._LightAmount = GameData.Current._LightAmount;

            // This is a static hook, so the module constructed last replaces any earlier module's
            // handler.
            DevourerFight.LighthouseTutorial.OnUnfillBar = () => this.UnfillLightBarTutorial();
        }

        // METHODS

        // SUB STABLE
        public void AddLightAmount()
        {
            float finalLightAmount = this.lightAmount + this.LIGHT_AMOUNT_TO_ADD;
            this.fillingFromDevourer = true;

            // Only a sum inside the open window (0.875, 1.125) takes this branch, which with whole
            // eighths means exactly 1.0, the first full bar. From 0.75 the sum 0.875 misses it,
            // and from 1.0 the sum 1.125 misses it too.
            if (finalLightAmount > 1 - this.LIGHT_AMOUNT_TO_ADD && finalLightAmount < 1 + this.LIGHT_AMOUNT_TO_ADD && canShowVideo)// Case 1 and before video
            {
                string path = null;
                Character player = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();

                if (GameData.Current._FaroTutorial)
                {
                    // Sets Goals
                    GoalsController.ModifieGoalsValues("_UnlockedLighthouses", 1);

                    // Picks the cinematic by the player's character type; any other type gets the
                    // robot video.
                    switch (player.Ptype)
                    {

                        case Character.Type.boy:
                            path = "Videos/3-FaroBoy";
                            break;
                        case Character.Type.girl:
                            path = "Videos/3-FaroGirl";
                            break;
                        case Character.Type.robot:
                            path = "Videos/3-FaroRobot";
                            break;
                        default:
                            path = "Videos/3-FaroRobot";
                            break;

                    }
                    // The new amount is applied only in the cinematic's completion callback, so
                    // the bar fills after the video.
                    managerCinematics.SetVideoAndPlay(Resources.Load<VideoClip>(path), Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), false, false, false, false, 1f, "event:/MUSICAS/MusicaCinematicaFaro", () =>
                    {
                        this._LightAmount = finalLightAmount;
                        DevourerFight.DFGameManager.Instance.Dissolve();
                    });
                }
            }
            else // Case 2
            {
                this._LightAmount = finalLightAmount;
            }

            canShowVideo = true;
        }
        public void FillFirstBarImmediately()
        {
            // Draws the first bar full without changing lightAmount or GameData, so the next set
            // of _LightAmount redraws over it.
            lightBars[0].fillAmount = 1f;
        }
        public void FillAllBars()
        {
            // Skips the refill when the last bar already shows full; otherwise the setter fills
            // every bar and saves the bar count.
            if (lightBars[lightBars.Length - 1].fillAmount < 1)
            {
                this._LightAmount = lightBars.Length;
            }
        }
        public void UnfillLightBar()
        {
            if (this.hasToUnfill)
            {
                // Removes one whole bar; the setter clamps a negative result to 0.
                this._LightAmount = (lightAmount - 1);
                this.hasToUnfill = false;
            }
        }
        public void UnfillLightBarTutorial()
        {
            // On web saves, the first bar shows full at once, before the fade starts.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web) lightBars[0].fillAmount = 1.0f;
            // The 1.25 s fade changes only the display; lightAmount and the saved amount stay as
            // they were. When it ends, the map tutorial banners start and _FaroTutorial is set.
            LeanTween.value(lightBars[0].gameObject, 1.0f, 0.0f, 1.25f).setOnUpdate((float value) => { lightBars[0].fillAmount = value; }).setOnComplete(() => {
                Banners.BannerContainer._Instance.SetOutputMethod("Map Tutorial", 1, null, ExitController.RemoveNone);
                Banners.BannerContainer._Instance.StartSequence("Map Tutorial");
                GameData.Current._FaroTutorial = true;
            });
        }

        // CONSISTENCY
        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck() {}
    }
}
