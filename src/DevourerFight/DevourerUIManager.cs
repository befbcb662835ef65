/*
 * Runs the fight screen: health hearts, one face indicator per registered devourer, wave counters,
 * a pause toggle and the tutorial. It also fades the play area in on pointer hover, flashes when a
 * figure is detected, and shows the result and question panels. Awake wires EventTrigger entries
 * and DFGameManager events. OnEnable and OnDisable pair the finished and ended events with an
 * ExitController none registration. Face indicators are kept in a dictionary keyed by Devourer:
 * they are added when the manager registers a devourer, and removed when it reports a removal or
 * when Clean runs. ShowTally and ShowQuestionTally lower the detector canvas order, and Clean
 * restores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using City;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace DevourerFight
{
    [RequireComponent(typeof(Spawner), typeof(CanvasGroup))]
    public class DevourerUIManager : MonoBehaviour, IConsistencyDependant
    {
        [Attributes.Title("Gameplay Area")]
        [SerializeField] CanvasGroup activeGroup;
        [SerializeField] GameObject detector;
        [SerializeField] Image flashImage;
        [SerializeField] Image vignetteImage;
        [SerializeField] EventTrigger trigger;

        [Attributes.Title("Health bar")]
        [SerializeField] GameObject heartSlotPrefab;
        [SerializeField] RectTransform heartContainer;
        [SerializeField] ParticleSystem heartLossEffect;

        [Attributes.Title("Devourer Indicators")]
        [SerializeField] RectTransform devourerFacesContainer;
        /// <summary>
        /// A devourer is added here only if Spawner returned an object for its alias.
        /// </summary>
        Dictionary<Devourer, GameObject> devourerIndicators = new Dictionary<Devourer, GameObject>();

        [Attributes.Title("Non tally elements")]
        [SerializeField] CanvasGroup[] nonTallyGroups;
        
        [Attributes.Title("Waves")]
        [SerializeField] TextMeshProUGUI wavesCountTxt;
        [SerializeField] TextMeshProUGUI totalWavesTxt;

        [Attributes.Title("Tally")]
        [SerializeField] GameObject tallyPanel;
        [SerializeField] GameObject positiveTally;
        [SerializeField] GameObject negativeTally;
        [SerializeField] QuestionContainer questionContainer;
        [SerializeField] GameObject questionParent;
        [SerializeField] Button closePopupButton;

        [Attributes.Title("Pause")]
        [SerializeField] Button pauseButton;
        [SerializeField] Image pauseImg;
        [SerializeField] Image playImg;

        [SerializeField] GameObject pausePanel;

        /// <summary>
        /// Tracks whether TogglePause last paused, so the next call resumes.
        /// </summary>
        bool pauseState = false;
       
        [SerializeField] Canvas detectorCanvas;

        [Attributes.Title("Tutorial")]
        [SerializeField] GameObject tutorialPanel;

        Spawner spw;
        public Action onClosedTally;
        /// <summary>
        /// Makes RemoveNone run once per AddNone, even though OnDisable can run both from
        /// OnGameFinised and from Unity disabling the object.
        /// </summary>
        bool noneAdded = false;

        private void OnEnable()
        {
            // Subscribing OnDisable means the end of the game tears down the same way as disabling
            // the component. The noneAdded flag keeps the second run from removing twice.
            DFGameManager.Instance.OnGameFinised += OnDisable;
            DFGameManager.Instance.OnFightEnded += RemoveAction;

            ExitController.AddNone();
            noneAdded = true;
        }
        
        private void OnDisable()
        {
            DFGameManager.Instance.OnGameFinised -= OnDisable;
            DFGameManager.Instance.OnFightEnded -= RemoveAction;

            if (noneAdded)
            {
                ExitController.RemoveNone();
                noneAdded = false;
            }
        }

        public void InitHealthBar(int healthPoints)
        {
            Debug.Log("Init health bar");
            List<GameObject> toDestroy = new List<GameObject>();

            // Children are collected first and destroyed afterwards. Destroy takes effect at the
            // end of the frame, so the old hearts remain children until then.
            foreach (Transform t in heartContainer)
            {
                if (t == heartContainer) continue;

                toDestroy.Add(t.gameObject);
            }
            
            foreach (GameObject go in toDestroy)
            {
                Destroy(go);
            }

            // One heart per health point. With healthPoints 3 the container ends up holding three
            // fresh slots.
            for (int i = 0; i < healthPoints; i++)
            {
                Instantiate(heartSlotPrefab, heartContainer);
            }
        }

        public void UpdateHealthBar(int current)
        {
            // current is a child index. Values outside 0..childCount-1 are ignored.
            if (current < 0 || current >= heartContainer.childCount) return;

            Transform heart = heartContainer.GetChild(current);
            // Empties a heart by hiding its first child and keeps the slot. For example, current 2
            // empties the third heart, and the loss effect plays at its position.
            heart.GetChild(0).gameObject.SetActive(false);

            heartLossEffect.transform.position = heart.position;
            heartLossEffect.Play();
        }

        /// <summary>
        /// Registered when the tutorial closes and removed when the fight ends, so the exit input
        /// toggles pause only during play.
        /// </summary>
        private void SetAction()
        {
            ExitController.AddAction(TogglePause);
        }

        private void RemoveAction()
        {
            ExitController.RemoveAction(TogglePause);
        }

        /// <summary>
        /// Pauses with the application reason and hides the detector, so the tutorial cannot be
        /// played through.
        /// </summary>
        public void ShowTutorial()
        {
            PauseGameManager.Instance.Pause(PauseReason.PausedByApplication);
            detector.gameObject.SetActive(false);
            tutorialPanel.SetActive(true);
        }

        public void HideTutorial()
        {
            tutorialPanel.SetActive(false);

            // The seen flag is stored only when Psave is the web setting.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {

                GameData.Current.devourerTutorialSeen = true;
            }

            detector.gameObject.SetActive(true);
            PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);
            SetAction();
        }

        private void PushNewDevourer(Devourer d)
        {

            // Spawner picks the face prefab by the devourer's alias. If it returns null, the
            // devourer is not tracked and RemoveDevourer will later ignore it.
            GameObject go = spw.Spawn(d.alias, devourerFacesContainer);

            if (go == null) return;

            go.transform.localScale = Vector3.zero;

            // Dictionary.Add throws if this devourer is already registered.
            devourerIndicators.Add(d, go);

            // The layout is rebuilt on every tween update so that neighbouring faces reflow while
            // this one grows from zero.
            go.transform.LeanScale(Vector3.one, .2f).setOnUpdate((Vector3 _) =>
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(devourerFacesContainer);
            });
        }

        void TogglePause()
        {
            if (!pauseState)
            {
                PauseGameManager.Instance.Pause(PauseReason.PausedByUser);
                playImg.gameObject.SetActive(true);
                pauseImg.gameObject.SetActive(false);
                pausePanel.SetActive(true);
                pauseState = true;
            }
            else
            {
                PauseGameManager.Instance.Resume(PauseReason.PausedByUser);
                playImg.gameObject.SetActive(false);
                pauseImg.gameObject.SetActive(true);
                pausePanel.SetActive(false);
                pauseState = false;
            }
        }

        /// <summary>
        /// Unknown devourers are ignored, including any already cleared by Clean.
        /// </summary>
        private void RemoveDevourer(Devourer d)
        {
            if (!devourerIndicators.ContainsKey(d)) return;

            GameObject go = devourerIndicators[d];
            devourerIndicators.Remove(d);

            // Shrinks the face over 0.2 s, rebuilding the layout as it goes, and deactivates it at
            // the end. The entry is removed first, so a second removal during the tween does
            // nothing.
            go.transform.LeanScale(Vector3.zero, .2f).setOnUpdate((Vector3 _) =>
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(devourerFacesContainer);

            })
            .setOnComplete(() =>
            {
                go.SetActive(false);
            });
        }

        private void Awake()
        {
            ConsistencyCheck();

            // Pointer enter on the trigger focuses the play area and pointer exit unfocuses it.
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((BaseEventData evData) =>
            {
                SetFocus();
            });
            trigger.triggers.Add(entry);

            EventTrigger.Entry exit = new EventTrigger.Entry();
            exit.eventID = EventTriggerType.PointerExit;
            exit.callback.AddListener((BaseEventData evData) =>
            {
                UnSetFocus();
            });
            trigger.triggers.Add(exit);

            spw = GetComponent<Spawner>();

            DFGameManager manager = DFGameManager.Instance;
            manager.Detector.FigureDetected += (Figures fig) =>
            {
                // Figures.none is ignored, so only a real detected figure triggers the flash.
                if (fig == Figures.none) return;

                StartCoroutine(FlashLight());
            };

            manager.onStarted += (int num) =>
            {
                totalWavesTxt.text = num.ToString();
            };

            manager.onWaveStarted += (int num) =>
            {
                wavesCountTxt.text = num.ToString();
            };

            manager.onDevourerRegistered += PushNewDevourer;
            manager.onDevourerRemoved += RemoveDevourer;

            pauseButton.onClick.AddListener(TogglePause);

            // Starts unfocused. On mobile this call does nothing, so the area keeps its authored
            // alpha.
            UnSetFocus();
        }

        void Start()
        {
            // 5 is the normal order. The tally methods drop it to 3, and Clean sets it back to 5.
            detectorCanvas.sortingOrder = 5;
        }

        public void SetFocus()
        {
            LeanTween.cancel(activeGroup.gameObject);
            activeGroup.LeanAlpha(1f, .2f);

            FModHandler.Play("event:/Objetos/LightningDev");
        }

        public void UnSetFocus()
        {
            // On mobile the area is never faded out and the lightning sound is not stopped here.
            if (!Application.isMobilePlatform)
            {
                LeanTween.cancel(activeGroup.gameObject);
                activeGroup.LeanAlpha(0f, .2f);

                FModHandler.Stop("event:/Objetos/LightningDev");
            }

            return;
        }


        /// <summary>
        /// After 0.5 s the flash image goes to white over 0.1 s and back to its starting color over
        /// 0.2 s. The vignette goes from transparent black to white over 0.2 s.
        /// </summary>
        IEnumerator FlashLight()
        {
            yield return new WaitForSeconds(.5f);

            Color col = flashImage.color;
            // setIgnoreTimeScale applies to this first tween, so the flash toward white still
            // plays while the time scale is zero.
            LeanTween.value(flashImage.gameObject, col, Color.white, .1f).setOnUpdate((Color c) =>
            {
                flashImage.color = c;

            }).setOnComplete(() =>
            {
                LeanTween.value(flashImage.gameObject, Color.white, col, .2f).setOnUpdate((Color c) =>
                {
                    flashImage.color = c;
                });
            }).setIgnoreTimeScale(true);

            Color col2 = vignetteImage.color;
            LeanTween.value(vignetteImage.gameObject, new Color(0, 0, 0, 0), Color.white, .2f).setOnUpdate((Color c) =>
            {
                vignetteImage.color = c;

            }).setIgnoreTimeScale(true);
        }
        
        /// <summary>
        /// Hides every non-tally group and shrinks the question area, then shows one of the two
        /// result panels depending on positive.
        /// </summary>
        public void ShowTally(bool positive, float delay)
        {
            Debug.Log("Se activa en ShowTally");

            for (int i = 0; i < nonTallyGroups.Length; i++)
            {
                nonTallyGroups[i].alpha = 0f;
            }

            detectorCanvas.sortingOrder = 3;

            tallyPanel.SetActive(true);

            LeanTween.scale(questionParent, Vector3.zero, .3f).setIgnoreTimeScale(true);
            if (positive)
            {
                negativeTally.SetActive(false);
                positiveTally.SetActive(true);
            }
            else
            {
                negativeTally.SetActive(true);
                positiveTally.SetActive(false);
            }

        }

        /// <summary>
        /// Shows the panel with both result panels hidden, grows the question area and asks
        /// QuestionContainer to load the question for path.
        /// </summary>
        public void ShowQuestionTally(string path)
        {
            Debug.Log("Se activa en ShowQuestionTally");

            detectorCanvas.sortingOrder = 3;

            positiveTally.SetActive(false);
            negativeTally.SetActive(false);
            tallyPanel.SetActive(true);

            LeanTween.scale(questionParent, Vector3.one, .2f).setIgnoreTimeScale(true);
            questionContainer.LoadQuestionFromDevourer(path);            

            return;
        }

        /// <summary>
        /// Resets the screen for the next fight: questions, result panels, wave text and group
        /// alphas.
        /// </summary>
        public void Clean()
        {
            Debug.Log("Cleaned");

            detectorCanvas.sortingOrder = 5;

            questionContainer.UnSetUI();
            positiveTally.SetActive(false);
            negativeTally.SetActive(false);
            LeanTween.scale(questionParent, Vector3.zero, .2f).setIgnoreTimeScale(true);

            // Faces are hidden at once without their shrink tween. Clearing the dictionary
            // afterwards makes later removals for these devourers do nothing.
            foreach (var item in devourerIndicators.Values)
            {
                item.transform.localScale = Vector3.zero;
                item.SetActive(false);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(devourerFacesContainer);

            wavesCountTxt.text = "0";

            for (int i = 0; i < nonTallyGroups.Length; i++)
            {
                nonTallyGroups[i].alpha = 1f;
            }

            devourerIndicators.Clear();
        }

        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {

        }

    }
}
