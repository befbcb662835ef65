/*
 * Drives the character creation screen: a carousel of three figures (boy, girl, robot), tabs whose
 * context buttons move a highlight across PersonalizationManager's option grid, a run of question
 * panels and the final save. Start takes one of three paths: a tutorial run that reloads a stored
 * personalization, a first visit that only opens the selection banner, or a saved choice that goes
 * straight to editing. The tab methods fill the contexts array that OnClick runs, and each action
 * ends in SetSelector. Move animates all three figures together, and only the robot's run commits
 * the new choice. ToCityCoroutine sends answers, stores the chosen slot locally or posts it, then
 * chains saves before changing scene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Attributes;
using Newtonsoft.Json;
using System.Net;

namespace Personalization
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// characterSelector and characterPersonalization are the two screens of this flow. Every
        /// path that settles on a character (tutorial reload, saved election, confirmed choice)
        /// hides the first and shows the second.
        /// </summary>
        [Title("Information", order = 0)]
        [SerializeField] GameObject characterSelector;
        [SerializeField] GameObject characterPersonalization;
        /// <summary>
        /// Holds the player name. In the tutorial path it shows the stored name cut at the first
        /// '#' and is made read-only. ToCityCoroutine copies its text into the chosen slot, and an
        /// empty text stops ToCustomization with a banner.
        /// </summary>
        [SerializeField] TMP_InputField nameInputField;

        /// <summary>
        /// Marker reparented under whichever tab button (Body, Clothes, Extras) was opened last.
        /// SetParent with worldPositionStays false keeps its local offset, so it sits in the same
        /// relative spot under each button.
        /// </summary>
        [SerializeField] RectTransform itemSelector;
        /// <summary>
        /// Highlight that SetSelector moves onto the option child whose index equals the slot's
        /// stored value for the active item, placed as first sibling.
        /// </summary>
        [SerializeField] RectTransform selector;

        /// <summary>
        /// Second highlight, turned on by SetSelector for every item except skin and turned off for
        /// skin.
        /// </summary>
        [SerializeField] RectTransform selectorRose;

        /// <summary>
        /// Tab images. The open tab is tinted white and the other two grey (155/255 on each
        /// channel) by Body, Clothes and Extras.
        /// </summary>
        [SerializeField] Image bodyBtn;
        [SerializeField] Image ClothsBtn;
        [SerializeField] Image ExtraBtn;

        /// <summary>
        /// Carousel arrows. The tutorial path hides both, so a reloaded character cannot be swapped
        /// for another figure.
        /// </summary>
        [SerializeField] GameObject leftArrow;
        [SerializeField] GameObject rightArrow;

        /// <summary>
        /// Item tab panel. ToCustomization hides it and shows panelPersonalizacion, and the
        /// toPersonalization action reverses that. In web mode ToCityCoroutine treats this panel
        /// being active as meaning the questions are already done.
        /// </summary>
        [SerializeField] RectTransform panelCustomizacion;
        [SerializeField, Name("Continue Btn", 1, order = 1)] GameObject customizacionContinueBtn;

        [SerializeField] RectTransform panelPersonalizacion;
        /// <summary>
        /// In the tutorial path this button is relabeled "CONTINUAR" and moved into the parent and
        /// local position of customizacionContinueBtn, taking that button's place.
        /// </summary>
        [SerializeField, Name("Continue Btn", 1, order = 1)] GameObject personalizationContinueBtn;
        [SerializeField, Name("Clean Btn", 1, order = 1)] GameObject personalizationCleanBtn;

        [SerializeField, Name("Block", 1, order = 1)] GameObject block;

        /// <summary>
        /// Camera on the figures. Its orthographic size is set to 0.9 after the choice is
        /// confirmed, and its far clip plane is cut to 2.3 while the question panel is up, then
        /// restored by toPersonalization.
        /// </summary>
        [SerializeField] Camera cmCharacter;

        /// <summary>
        /// Raised by OncleanList, which also re-enables the send button.
        /// </summary>
        public Action OnCleanList;

        /// <summary>
        /// Records the name of the open tab ("Body", "Clothes" or "Extras"), written by Start,
        /// SendToNormalPersonalization and the tab methods.
        /// </summary>
        [Space(order = 1)] private string contex;
        /// <summary>
        /// Parent of the context buttons. Body and Extras trim it back to three children, and
        /// Clothes re-adds contexBtns[2] when exactly three are present, so the third context
        /// button shows only under Clothes.
        /// </summary>
        [Title("Context Menu", order = 2), SerializeField] private RectTransform contexMenuBtns;
        /// <summary>
        /// Each label is set by casting targetGraphic to TextMeshProUGUI, so each button's target
        /// graphic must be that type or the cast throws InvalidCastException. Indexes 0 to 2 are
        /// used, so at least three buttons are needed.
        /// </summary>
        [SerializeField] private Button[] contexBtns;
        /// <summary>
        /// One action per context button, sized to contexBtns in Awake. Each tab rebuilds the slots
        /// it uses, and OnClick runs the slot matching the clicked button.
        /// </summary>
        private Action[] contexts;
        private Action restoreContexts;
        [SerializeField] private RectTransform separator;
        /// <summary>
        /// Marker moved under the active context button as its first sibling by every context
        /// action.
        /// </summary>
        [SerializeField] private RectTransform containerSelected;

        /// <summary>
        /// True while the carousel turns. Move ignores calls while it is set, and only the robot
        /// figure's completion callback clears it.
        /// </summary>
        private bool move = false;

        [Space(order = 3)]
        [SerializeField] private GameObject blocker;
        [SerializeField] private Banner banner;

        /// <summary>
        /// Holds the three character slots (Pboy, Pgirl, Probot), their carousel figures and
        /// shadows, the option grid Poptions and the points text read before sending answers.
        /// </summary>
        [Space(order = 4), Title("Components", order = 5), SerializeField] private PersonalizationManager personalizationManager;

        /// <summary>
        /// Instruction overlay for the questions, hidden by QuitQuestionsInstructions.
        /// </summary>
        [Title("Customizacion", order = 6), SerializeField] private GameObject customizationInstructions;

        /// <summary>
        /// Question panels in answer order. The field question is the index of the visible one, and
        /// advancing hides panel n and shows panel n + 1, so the array must reach one past the last
        /// panel that is advanced from.
        /// </summary>
        [SerializeField] private GameObject[] questions;
        private int question;

        [SerializeField] TextMeshProUGUI[] textPoints;
        /// <summary>
        /// Disabled while an answer is lit and sent, and re-enabled after the question advances or
        /// when OncleanList runs.
        /// </summary>
        [SerializeField] Button buttonSendQuestion;

        /// <summary>
        /// Title moved under the banner while the name error shows and back under
        /// parentNamePersonalization when the banner closes.
        /// </summary>
        [Title("titleResalted", order = 7), SerializeField] private Transform titleName;
        [SerializeField] private Transform parentNamePersonalization;

        [Title("Initial Texturesn an colors"), SerializeField] private Color boyColor;
        [SerializeField] private Color girlColor;
        /// <summary>
        /// Set as the robot material's main texture on the first visit, before any character is
        /// chosen.
        /// </summary>
        [SerializeField] private Texture Robottexture;

        /// <summary>
        /// Built by ToCustomization for the chosen figure and consumed once by ToPersonalization,
        /// which clears it after use.
        /// </summary>
        private Action toPersonalization;
        private int indexInitialTitle;

        /// <summary>
        /// Removes the exit action that Start registers, so this screen's close-with-alert
        /// behaviour does not outlive the component.
        /// </summary>
        private void OnDestroy()
        {
            City.ExitController.RemoveAction(City.ExitController.CloseGameWithSimpleAlert);
        }

        /// <summary>
        /// Runs before Start, so contexts already has one slot per context button before any tab
        /// code fills it. Handing SetSelector to the manager lets it move the highlight itself.
        /// </summary>
        private void Awake()
        {
            contexts = new Action[contexBtns.Length];
            personalizationManager.setSelector = SetSelector;
        }

        private void Start()
        {
            // Paired with the removal in OnDestroy; the same action must be passed to both calls.
            City.ExitController.AddAction(City.ExitController.CloseGameWithSimpleAlert);

            // Tutorial run: the character already exists, so it is reloaded and shown for editing
            // without the carousel.
            if (GameData.Current._Tutorial)
            {
                characterSelector.SetActive(false);
                characterPersonalization.SetActive(true);

                // With local saving the personalization comes from the JSON file under
                // persistentDataPath; File.ReadAllText throws if that file is missing. Otherwise
                // the copy held by LogConfiguration is used.
                Personalization personalization = Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local
                    ? JsonConvert.DeserializeObject<Personalization>(
                        File.ReadAllText(Application.persistentDataPath + "/Ulumina Personalization.json"))
                    : LogConfiguration.instance.Ppersonalization;

                // The name shown is the part before the first '#', e.g. "Player#12" gives
                // "Player"; a name with no '#' is shown whole.
                nameInputField.text = personalization.name.Split('#')[0];
                nameInputField.interactable = false;

                // sex 0 selects the boy, 1 the girl, and any other value the robot.
                if (personalization.sex == 0)
                {
                    personalizationManager.Pcharacter = Character.Type.boy;
                    // Fills the manager's slot for this character before Set runs at the end of
                    // this path.
                    CopyPersonalizationTo(personalization, Character.Type.boy);

                    // Only the loaded figure stays visible. The other two figures are hidden.
                    personalizationManager.PgirlCircleTransform.gameObject.SetActive(false);
                    personalizationManager.ProbotCircleTransform.gameObject.SetActive(false);

                    // Angle 270 is the front slot of the carousel; MoveCoroutine places figures at
                    // 30, 150 and 270. The figure is put at full scale with no rotation at local x
                    // and y zero, keeping its z.
                    personalizationManager.PboyCircleTransform.Pangle = 270;
                    personalizationManager.PboyCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.PboyCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PboyCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.PboyCircleTransform.gameObject.transform.localPosition.z);
                    // Front-figure look: the figure's children go on the SelectedCharacter layer
                    // and its shadow turns opaque cyan, the same state SelectedCharacter gives a
                    // figure that turns to the front.
                    ChangeLayers(personalizationManager.PboyCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.PboyShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    // Only the shadow's y rotation is reset. Its x tilt and z are kept.
                    personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                }
                else if (personalization.sex == 1)
                {
                    personalizationManager.Pcharacter = Character.Type.girl;
                    CopyPersonalizationTo(personalization, Character.Type.girl);

                    personalizationManager.PboyCircleTransform.gameObject.SetActive(false);
                    personalizationManager.ProbotCircleTransform.gameObject.SetActive(false);

                    personalizationManager.PgirlCircleTransform.Pangle = 270;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.PgirlCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.PgirlCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.PgirlShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                }
                else
                {
                    personalizationManager.Pcharacter = Character.Type.robot;
                    CopyPersonalizationTo(personalization, Character.Type.robot);

                    personalizationManager.PboyCircleTransform.gameObject.SetActive(false);
                    personalizationManager.PgirlCircleTransform.gameObject.SetActive(false);

                    personalizationManager.ProbotCircleTransform.Pangle = 270;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.ProbotCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.ProbotCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.ProbotShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles.x,
                            0, personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles
                                .z);
                }

                // The continue button swap below makes the personalization button take the place
                // of the customization one, so this path skips straight from editing to the next
                // step.
                leftArrow.SetActive(false);
                rightArrow.SetActive(false);

                customizacionContinueBtn.SetActive(false);

                personalizationContinueBtn.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "CONTINUAR";
                personalizationContinueBtn.gameObject.GetComponent<RectTransform>().SetParent(
                    customizacionContinueBtn.gameObject.GetComponent<RectTransform>().parent, false);
                personalizationContinueBtn.gameObject.GetComponent<RectTransform>().localPosition =
                    customizacionContinueBtn.gameObject.GetComponent<RectTransform>().localPosition;
                personalizationContinueBtn.SetActive(true);

                // Body tab setup: the first context opens skin, labeled "Color" for the robot and
                // "Piel" otherwise.
                contex = "Body";
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Piel";
                }
                else
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Color";
                }

                // Each context action re-enables every context button, then disables its own. The
                // single disabled button marks the open context. The action then sets the item,
                // moves the marker and places the highlight.
                contexts[0] = () =>
                {
                    RestartContextBtns();

                    contexBtns[0].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.skin;
                    containerSelected.SetParent(contexBtns[0].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.skin);
                };

                // The second button is made active first and then hidden again for the robot,
                // which has no hair context here.
                if (!contexBtns[1].gameObject.activeSelf)
                {
                    contexBtns[1].gameObject.SetActive(true);
                }

                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Pelo";
                    contexBtns[1].gameObject.SetActive(true);
                }
                else
                {
                    contexBtns[1].gameObject.SetActive(false);
                }

                // Hair context. It only works for boy and girl, since its button is hidden for the
                // robot.
                contexts[1] = () =>
                {
                    RestartContextBtns();

                    contexBtns[1].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.hair;
                    containerSelected.SetParent(contexBtns[1].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.hair);
                };

                // Opens the skin context directly, the same steps contexts[0] would run, without
                // going through OnClick.
                RestartContextBtns();
                contexBtns[0].interactable = false;
                containerSelected.SetParent(contexBtns[0].transform, false);
                containerSelected.SetSiblingIndex(0);
                personalizationManager.Pitem = Inventory.Type.skin;

                SetSelector(Inventory.Type.skin);

                // Called once the slot, item and selector are ready.
                personalizationManager.Set();
            }
            else
            {
                // -1 means no character has been chosen yet. Default skin tints (with boy skin
                // index 5) and the robot texture are set, the selection banner starts, and the
                // method returns. The context setup is skipped, so contexts stays empty until a
                // later path fills it.
                if (GameData.Current.sexElection == -1)
                {
                    personalizationManager.PboySkin.SetColor("_ColorTint",
                        new Color(84f / 255f, 43f / 255f, 26f / 255f, 1f));
                    personalizationManager.Pboy.skin = 5;
                    personalizationManager.PgirlSkin.SetColor("_ColorTint",
                        new Color(125f / 255f, 61f / 255f, 25f / 255f, 1f));
                    personalizationManager.ProbotSkin.SetTexture("_MainTex", Robottexture);
                    Banners.BannerContainer._Instance.StartSequence("Character Selection");
                    return;
                }

                // LogConfiguration may be absent here, so the election is only copied into it when
                // an instance exists.
                if (LogConfiguration.instance != null)
                {
                    LogConfiguration.instance.Ppersonalization.sex = GameData.Current.sexElection;
                }

                // The stored int is cast straight to Character.Type, so it must use the enum's
                // numeric values for boy, girl and robot.
                personalizationManager.Pcharacter = (Character.Type)GameData.Current.sexElection;

                characterSelector.SetActive(false);
                characterPersonalization.SetActive(true);

                if (personalizationManager.Pcharacter == Character.Type.boy)
                {
                    personalizationManager.Pcharacter = Character.Type.boy;

                    // Same front placement as the tutorial path, driven here by the saved election
                    // instead of the stored personalization.
                    personalizationManager.PgirlCircleTransform.gameObject.SetActive(false);
                    personalizationManager.ProbotCircleTransform.gameObject.SetActive(false);

                    personalizationManager.PboyCircleTransform.Pangle = 270;
                    personalizationManager.PboyCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.PboyCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PboyCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.PboyCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.PboyCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.PboyShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                }
                else if (personalizationManager.Pcharacter == Character.Type.girl)
                {
                    personalizationManager.Pcharacter = Character.Type.girl;

                    personalizationManager.PboyCircleTransform.gameObject.SetActive(false);
                    personalizationManager.ProbotCircleTransform.gameObject.SetActive(false);

                    personalizationManager.PgirlCircleTransform.Pangle = 270;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.PgirlCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.PgirlCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.PgirlShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                }
                else
                {
                    personalizationManager.Pcharacter = Character.Type.robot;

                    personalizationManager.PboyCircleTransform.gameObject.SetActive(false);
                    personalizationManager.PgirlCircleTransform.gameObject.SetActive(false);

                    personalizationManager.ProbotCircleTransform.Pangle = 270;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.ProbotCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.ProbotCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.ProbotShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles.x,
                            0, personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles
                                .z);
                }

                // Same Body tab setup as the tutorial path: skin and hair contexts, with hair
                // hidden for the robot.
                contex = "Body";
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Piel";
                }
                else
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Color";
                }

                contexts[0] = () =>
                {
                    RestartContextBtns();

                    contexBtns[0].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.skin;
                    containerSelected.SetParent(contexBtns[0].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.skin);
                };

                if (!contexBtns[1].gameObject.activeSelf)
                {
                    contexBtns[1].gameObject.SetActive(true);
                }

                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Pelo";
                    contexBtns[1].gameObject.SetActive(true);
                }
                else
                {
                    contexBtns[1].gameObject.SetActive(false);
                }

                contexts[1] = () =>
                {
                    RestartContextBtns();

                    contexBtns[1].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.hair;
                    containerSelected.SetParent(contexBtns[1].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.hair);
                };

                // Opens the skin context without a click, as contexts[0] would.
                RestartContextBtns();
                contexBtns[0].interactable = false;
                containerSelected.SetParent(contexBtns[0].transform, false);
                containerSelected.SetSiblingIndex(0);
                personalizationManager.Pitem = Inventory.Type.skin;

                SetSelector(Inventory.Type.skin);

                personalizationManager.Set();
            }
        }

        /// <summary>
        /// Asks for confirmation before locking the character. On yes it runs
        /// SendToNormalPersonalization, starts the Personalization banner and zooms the camera to
        /// size 0.9. The null callback means no leaves the carousel as it is.
        /// </summary>
        public void QuestionAboutToSendToNomarlPersonalization()
        {
            YesNoPopUp._instance.Open("¿Te identificas con este personaje?",
                "Recuerda que no podrás volver a cambiarlo.", () =>
                {
                    SendToNormalPersonalization();
                    Banners.BannerContainer._Instance.StartSequence("Personalization");
                    cmCharacter.orthographicSize = 0.9f;
                }, null);
        }

        /// <summary>
        /// Commits the carousel choice. All screen changes wait for GameData.Save to succeed, and a
        /// failed save only logs, leaving the carousel on screen.
        /// </summary>
        public void SendToNormalPersonalization()
        {
            // In web mode the choice is written to GameData and LogConfiguration before saving, so
            // the save carries it. In local mode only the UI is updated.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                GameData.Current.sexElection = (int)personalizationManager.Pcharacter;
                LogConfiguration.instance.Ppersonalization.sex = (int)personalizationManager.Pcharacter;
            }

            GameData.Save(() =>
            {
                characterSelector.SetActive(false);
                characterPersonalization.SetActive(true);

                // For the boy only the other two figures are hidden; he keeps the position and
                // rotation the carousel left him in.
                if (personalizationManager.Pcharacter == Character.Type.boy)
                {
                    personalizationManager.Pcharacter = Character.Type.boy;

                    personalizationManager.PgirlCircleTransform.gameObject.SetActive(false);
                    personalizationManager.ProbotCircleTransform.gameObject.SetActive(false);
                }
                else if (personalizationManager.Pcharacter == Character.Type.girl)
                {
                    personalizationManager.Pcharacter = Character.Type.girl;

                    personalizationManager.PboyCircleTransform.gameObject.SetActive(false);
                    personalizationManager.ProbotCircleTransform.gameObject.SetActive(false);

                    // The girl and robot are reset to the front slot the same way Start does it.
                    personalizationManager.PgirlCircleTransform.Pangle = 270;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.PgirlCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.PgirlCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.PgirlShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                }
                else
                {
                    personalizationManager.Pcharacter = Character.Type.robot;

                    personalizationManager.PboyCircleTransform.gameObject.SetActive(false);
                    personalizationManager.PgirlCircleTransform.gameObject.SetActive(false);

                    personalizationManager.ProbotCircleTransform.Pangle = 270;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localScale = Vector3.one;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localPosition = new Vector3(0, 0,
                        personalizationManager.ProbotCircleTransform.gameObject.transform.localPosition.z);
                    ChangeLayers(personalizationManager.ProbotCircleTransform.gameObject, "SelectedCharacter");
                    personalizationManager.ProbotShadowCircleTransform.gameObject.GetComponent<SpriteRenderer>().color =
                        new Color(0, 1, 1, 1f);
                    personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles.x,
                            0, personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles
                                .z);
                }

                // Same Body tab setup as in Start: skin and hair contexts, with the robot showing
                // "Color" and no hair button.
                contex = "Body";
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Piel";
                }
                else
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Color";
                }

                contexts[0] = () =>
                {
                    RestartContextBtns();

                    contexBtns[0].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.skin;
                    containerSelected.SetParent(contexBtns[0].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.skin);
                };

                if (!contexBtns[1].gameObject.activeSelf)
                {
                    contexBtns[1].gameObject.SetActive(true);
                }

                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Pelo";
                    contexBtns[1].gameObject.SetActive(true);
                }
                else
                {
                    contexBtns[1].gameObject.SetActive(false);
                }

                contexts[1] = () =>
                {
                    RestartContextBtns();

                    contexBtns[1].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.hair;
                    containerSelected.SetParent(contexBtns[1].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.hair);
                };

                // Opens the skin context without a click, then Set runs with slot, item and
                // selector ready.
                RestartContextBtns();
                contexBtns[0].interactable = false;
                containerSelected.SetParent(contexBtns[0].transform, false);
                containerSelected.SetSiblingIndex(0);
                personalizationManager.Pitem = Inventory.Type.skin;

                SetSelector(Inventory.Type.skin);

                personalizationManager.Set();

                // For the girl, the fifth option of the grid (child index 4) is clicked in code
                // after Set, as if the player had pressed it.
                if (personalizationManager.Pcharacter == Character.Type.girl)
                {
                    personalizationManager.Poptions.GetChild(4).gameObject.GetComponent<Button>().onClick.Invoke();
                }
            }, () => { Debug.LogError("GameData save error"); }, false);
        }

        /// <summary>
        /// Hides the question instructions overlay.
        /// </summary>
        public void QuitQuestionsInstructions()
        {
            customizationInstructions.SetActive(false);
        }

        /// <summary>
        /// Writes each field of source onto the existing slot object for the given character,
        /// rather than replacing the slot, so the manager keeps its own slot instance. A character
        /// value outside the three cases changes nothing.
        /// </summary>
        public void CopyPersonalizationTo(Personalization source, Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    personalizationManager.Pboy.name = source.name;
                    personalizationManager.Pboy.sex = source.sex;
                    personalizationManager.Pboy.skin = source.skin;
                    personalizationManager.Pboy.hat = source.hat;
                    personalizationManager.Pboy.hair = source.hair;
                    personalizationManager.Pboy.shirt = source.shirt;
                    personalizationManager.Pboy.pant = source.pant;
                    personalizationManager.Pboy.shoes = source.shoes;
                    personalizationManager.Pboy.accessorie = source.accessorie;
                    personalizationManager.Pboy.image = source.image;
                    break;
                case Character.Type.girl:
                    personalizationManager.Pgirl.name = source.name;
                    personalizationManager.Pgirl.sex = source.sex;
                    personalizationManager.Pgirl.skin = source.skin;
                    personalizationManager.Pgirl.hat = source.hat;
                    personalizationManager.Pgirl.hair = source.hair;
                    personalizationManager.Pgirl.shirt = source.shirt;
                    personalizationManager.Pgirl.pant = source.pant;
                    personalizationManager.Pgirl.shoes = source.shoes;
                    personalizationManager.Pgirl.accessorie = source.accessorie;
                    personalizationManager.Pgirl.image = source.image;
                    break;
                case Character.Type.robot:
                    personalizationManager.Probot.name = source.name;
                    personalizationManager.Probot.sex = source.sex;
                    personalizationManager.Probot.skin = source.skin;
                    personalizationManager.Probot.hat = source.hat;
                    personalizationManager.Probot.hair = source.hair;
                    personalizationManager.Probot.shirt = source.shirt;
                    personalizationManager.Probot.pant = source.pant;
                    personalizationManager.Probot.shoes = source.shoes;
                    personalizationManager.Probot.accessorie = source.accessorie;
                    personalizationManager.Probot.image = source.image;
                    break;
            }
        }

        /// <summary>
        /// Tab tinting always runs. The context menu is rebuilt only when the current item is not
        /// skin. Example: with hair open, pressing Body rebuilds the tab and returns to skin; with
        /// skin open, only the tints change.
        /// </summary>
        public void Body(RectTransform button)
        {
            bodyBtn.color = Color.white;
            ClothsBtn.color = new Color(155f / 255f, 155f / 255f, 155f / 255f);
            ExtraBtn.color = new Color(155f / 255f, 155f / 255f, 155f / 255f);
            if (personalizationManager.Pitem != Inventory.Type.skin)
            {
                contex = "Body";

                itemSelector.SetParent(button, false);

                // index--, index++ leaves index at 3 on every pass, so each pass takes the fourth
                // child. SetParent moves it out of contexMenuBtns, so childCount drops by one, and
                // the loop stops once three children remain.
                if (contexMenuBtns.childCount > 3)
                {
                    for (int index = 3; index < contexMenuBtns.childCount; index--, index++)
                    {
                        contexMenuBtns.GetChild(index).gameObject.SetActive(false);
                        contexMenuBtns.GetChild(index).SetParent(contexMenuBtns.parent, true);
                    }
                }

                // Skin context label: "Color" for the robot, "Piel" for the others.
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Piel";
                }
                else
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Color";
                }

                // Skin context action. Same pattern as in Start, with the item set after the
                // marker moves; the order does not matter, since SetSelector reads only the item
                // argument.
                contexts[0] = () =>
                {
                    RestartContextBtns();

                    contexBtns[0].interactable = false;
                    containerSelected.SetParent(contexBtns[0].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    personalizationManager.Pitem = Inventory.Type.skin;
                    SetSelector(Inventory.Type.skin);
                };

                // The second button is shown, then hidden again for the robot, which has no hair
                // context.
                if (!contexBtns[1].gameObject.activeSelf)
                {
                    contexBtns[1].gameObject.SetActive(true);
                }

                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Pelo";
                    contexBtns[1].gameObject.SetActive(true);
                }
                else
                {
                    contexBtns[1].gameObject.SetActive(false);
                }

                contexts[1] = () =>
                {
                    RestartContextBtns();

                    contexBtns[1].interactable = false;
                    containerSelected.SetParent(contexBtns[1].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    personalizationManager.Pitem = Inventory.Type.hair;
                    SetSelector(Inventory.Type.hair);
                };

                // Opens skin directly, matching the guard so a second Body press does nothing.
                RestartContextBtns();
                contexBtns[0].interactable = false;
                containerSelected.SetParent(contexBtns[0].transform, false);
                containerSelected.SetSiblingIndex(0);
                personalizationManager.Pitem = Inventory.Type.skin;
                SetSelector(Inventory.Type.skin);
            }
        }

        /// <summary>
        /// The Clothes tab is rebuilt only when shirt is not the open item, so pressing it again
        /// while on pant or shoes returns to shirt.
        /// </summary>
        public void Clothes(RectTransform button)
        {
            bodyBtn.color = new Color(155f / 255f, 155f / 255f, 155f / 255f);
            ClothsBtn.color = Color.white;
            ExtraBtn.color = new Color(155f / 255f, 155f / 255f, 155f / 255f);
            if (personalizationManager.Pitem != Inventory.Type.shirt)
            {
                contex = "Clothes";

                itemSelector.SetParent(button, false);

                // Exactly three children means the third context button was removed by Body or
                // Extras. SetParent appends it as the last child, and it is made active again.
                if (contexMenuBtns.childCount == 3)
                {
                    contexBtns[2].gameObject.GetComponent<RectTransform>().SetParent(contexMenuBtns, true);
                    contexBtns[2].gameObject.SetActive(true);
                }

                // Top wear context: "Bolso" for the robot, "Camisa" otherwise; both use the shirt
                // item.
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Camisa";
                }
                else
                {
                    ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Bolso";
                }

                contexts[0] = () =>
                {
                    RestartContextBtns();

                    contexBtns[0].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.shirt;
                    containerSelected.SetParent(contexBtns[0].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.shirt);
                };

                if (!contexBtns[1].gameObject.activeSelf)
                {
                    contexBtns[1].gameObject.SetActive(true);
                }

                // Second context is pant for everyone, labeled "Armadura" for the robot and
                // "Pantalón" otherwise.
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Pantalón";
                }
                else
                {
                    ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Armadura";
                }

                contexts[1] = () =>
                {
                    RestartContextBtns();

                    contexBtns[1].interactable = false;
                    personalizationManager.Pitem = Inventory.Type.pant;
                    containerSelected.SetParent(contexBtns[1].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    SetSelector(Inventory.Type.pant);
                };

                if (!contexBtns[2].gameObject.activeSelf)
                {
                    contexBtns[2].gameObject.SetActive(true);
                }

                // The shoes button is hidden for the robot. contexts[2] is still rebuilt, but with
                // its button inactive it cannot be clicked.
                if (personalizationManager.Pcharacter != Character.Type.robot)
                {
                    ((TextMeshProUGUI)contexBtns[2].targetGraphic).text = "Zapatos";
                    contexBtns[2].gameObject.SetActive(true);
                }
                else
                {
                    contexBtns[2].gameObject.SetActive(false);
                }

                contexts[2] = () =>
                {
                    RestartContextBtns();

                    contexBtns[2].interactable = false;
                    containerSelected.SetParent(contexBtns[2].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    personalizationManager.Pitem = Inventory.Type.shoes;
                    SetSelector(Inventory.Type.shoes);
                };

                // Opens shirt directly, matching this tab's guard.
                RestartContextBtns();
                contexBtns[0].interactable = false;
                containerSelected.SetParent(contexBtns[0].transform, false);
                containerSelected.SetSiblingIndex(0);
                personalizationManager.Pitem = Inventory.Type.shirt;
                SetSelector(Inventory.Type.shirt);
            }
        }

        /// <summary>
        /// The Extras tab is rebuilt only when hat is not the open item. Its labels and contexts
        /// are the same for all three characters.
        /// </summary>
        public void Extras(RectTransform button)
        {
            bodyBtn.color = new Color(155f / 255f, 155f / 255f, 155f / 255f);
            ClothsBtn.color = new Color(155f / 255f, 155f / 255f, 155f / 255f);
            ExtraBtn.color = Color.white;
            if (personalizationManager.Pitem != Inventory.Type.hat)
            {
                contex = "Extras";

                itemSelector.SetParent(button, false);

                // Same trimming as in Body: index stays at 3 while each fourth child is moved out,
                // until three remain. This removes the shoes button added by Clothes.
                if (contexMenuBtns.childCount > 3)
                {
                    for (int index = 3; index < contexMenuBtns.childCount; index--, index++)
                    {
                        contexMenuBtns.GetChild(index).gameObject.SetActive(false);
                        contexMenuBtns.GetChild(index).SetParent(contexMenuBtns.parent, true);
                    }
                }

                ((TextMeshProUGUI)contexBtns[0].targetGraphic).text = "Sombrero";
                contexts[0] = () =>
                {
                    RestartContextBtns();

                    contexBtns[0].interactable = false;
                    containerSelected.SetParent(contexBtns[0].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    personalizationManager.Pitem = Inventory.Type.hat;
                    SetSelector(Inventory.Type.hat);
                };

                // Always shown here, since the accessory context exists for every character,
                // including the robot.
                contexBtns[1].gameObject.SetActive(true);
                ((TextMeshProUGUI)contexBtns[1].targetGraphic).text = "Accesorio";
                contexts[1] = () =>
                {
                    RestartContextBtns();

                    contexBtns[1].interactable = false;
                    containerSelected.SetParent(contexBtns[1].transform, false);
                    containerSelected.SetSiblingIndex(0);
                    personalizationManager.Pitem = Inventory.Type.accessorie;
                    SetSelector(Inventory.Type.accessorie);
                };

                // Opens hat directly, matching this tab's guard.
                RestartContextBtns();
                contexBtns[0].interactable = false;
                containerSelected.SetParent(contexBtns[0].transform, false);
                containerSelected.SetSiblingIndex(0);
                personalizationManager.Pitem = Inventory.Type.hat;
                SetSelector(Inventory.Type.hat);
            }
        }

        /// <summary>
        /// Moves the highlight onto the option whose child index is the active slot's stored value
        /// for item. Example: with the girl chosen and Pgirl.hat equal to 2, selector goes under
        /// Poptions child 2. SiblingIndex 0 puts it first among that option's children. An index
        /// past the grid's child count makes GetChild throw. A character or item outside these
        /// cases leaves the highlight where it was.
        /// </summary>
        public void SetSelector(Inventory.Type item)
        {
            switch (personalizationManager.Pcharacter)
            {
                case Character.Type.boy:
                    switch (item)
                    {
                        // Skin is the only item that hides selectorRose, for all three characters.
                        case Inventory.Type.skin:
                            selector.SetParent(personalizationManager.Poptions.GetChild(personalizationManager.Pboy.skin),
                                false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(false);
                            break;
                        case Inventory.Type.hat:
                            selector.SetParent(personalizationManager.Poptions.GetChild(personalizationManager.Pboy.hat),
                                false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.hair:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pboy.hair), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.shirt:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pboy.shirt), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.pant:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pboy.pant), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.shoes:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pboy.shoes), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.accessorie:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pboy.accessorie), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                    }

                    break;
                case Character.Type.girl:
                    switch (item)
                    {
                        case Inventory.Type.skin:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.skin), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(false);
                            break;
                        case Inventory.Type.hat:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.hat), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.hair:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.hair), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.shirt:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.shirt), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.pant:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.pant), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.shoes:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.shoes), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.accessorie:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Pgirl.accessorie), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                    }

                    break;
                case Character.Type.robot:
                    switch (item)
                    {
                        case Inventory.Type.skin:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.skin), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(false);
                            break;
                        case Inventory.Type.hat:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.hat), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.hair:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.hair), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.shirt:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.shirt), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.pant:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.pant), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.shoes:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.shoes), false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                        case Inventory.Type.accessorie:
                            selector.SetParent(
                                personalizationManager.Poptions.GetChild(personalizationManager.Probot.accessorie),
                                false);
                            selector.SetSiblingIndex(0);
                            selectorRose.gameObject.SetActive(true);
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Re-enables every context button. Each caller then disables the one it opens, so exactly
        /// one button stays non-interactable as the marker of the open context.
        /// </summary>
        private void RestartContextBtns()
        {
            for (int index = 0; index < contexBtns.Length; index++)
            {
                contexBtns[index].interactable = true;
            }
        }

        /// <summary>
        /// Runs the action stored for the clicked context button; an empty slot does nothing. An
        /// index at or past contexBtns.Length throws IndexOutOfRangeException.
        /// </summary>
        public void OnClick(int contex)
        {
            contexts[contex]?.Invoke();
        }


        /// <summary>
        /// Turns the carousel one step. sense is +1 or -1 and shifts every figure's angle by 120
        /// degrees that way. Calls made while a turn is running are ignored. All three coroutines
        /// start in the same frame with the same 0.5 s length, so the robot's finishing callback
        /// closes the whole turn.
        /// </summary>
        public void Move(int sense)
        {
            if (move == false)
            {
                blocker.SetActive(move = true);
                // Each figure is animated only if its transform is present.
                if (personalizationManager.PboyCircleTransform != null)
                {
                    StartCoroutine(MoveCoroutine(personalizationManager.PboyCircleTransform, sense,
                        personalizationManager.PboyShadowCircleTransform));
                }

                if (personalizationManager.PgirlCircleTransform != null)
                {
                    StartCoroutine(MoveCoroutine(personalizationManager.PgirlCircleTransform, sense,
                        personalizationManager.PgirlShadowCircleTransform));
                }

                if (personalizationManager.ProbotCircleTransform != null)
                {
                    // Only this coroutine carries the callback, so the choice, sounds and
                    // animations update once per turn, not three times.
                    StartCoroutine(MoveCoroutine(personalizationManager.ProbotCircleTransform, sense,
                        personalizationManager.ProbotShadowCircleTransform, () =>
                        {
                            // Steps the selected type by sense and wraps it over the three
                            // kinds boy..robot (Character.Type.none is not on the carousel): -1
                            // wraps to 2 and 3 wraps to 0. This assumes the kinds sit on the
                            // circle in the enum's order.
                            int pCharacter = ((int)personalizationManager.Pcharacter) + sense;

                            if (pCharacter < 0)
                            {
                                pCharacter = (int)Character.Type.robot;
                            }
                            else if (pCharacter > (int)Character.Type.robot)
                            {
                                pCharacter = 0;
                            }

                            personalizationManager.Pcharacter = (Character.Type)pCharacter;

                            // The new front figure gets the "celebration" trigger and its pick
                            // sound plays while the other two pick sounds stop. Any other figure
                            // still in its celebration state gets "notDance".
                            switch (personalizationManager.Pcharacter)
                            {
                                case Character.Type.boy:
                                    personalizationManager.PboyCircleTransform.gameObject.GetComponent<Animator>()
                                        .SetTrigger("celebration");

                                    var girlAnim = personalizationManager.PgirlCircleTransform.gameObject
                                        .GetComponent<Animator>();
                                    FModHandler.Play("event:/UserInteface/PickBoy");
                                    FModHandler.Stop("event:/UserInteface/PickGirl");
                                    FModHandler.Stop("event:/UserInteface/PickRobot");

                                    // The notDance trigger is sent only when the animator's base
                                    // layer is in that celebration state, so an idle figure gets
                                    // no stray trigger.
                                    if (girlAnim.GetCurrentAnimatorStateInfo(0).IsName("_female_celebration_v2"))
                                    {
                                        girlAnim.SetTrigger("notDance");
                                    }

                                    var robotAnim = personalizationManager.ProbotCircleTransform.gameObject
                                        .GetComponent<Animator>();
                                    if (robotAnim.GetCurrentAnimatorStateInfo(0).IsName("Robot_celebracion"))
                                    {
                                        robotAnim.SetTrigger("notDance");
                                    }

                                    break;
                                case Character.Type.girl:
                                    var bonyAnim = personalizationManager.PboyCircleTransform.gameObject.GetComponent<Animator>();
                                    FModHandler.Play("event:/UserInteface/PickGirl");
                                    FModHandler.Stop("event:/UserInteface/PickBoy");
                                    FModHandler.Stop("event:/UserInteface/PickRobot");
                                    if (bonyAnim.GetCurrentAnimatorStateInfo(0).IsName("_male_celebration_v4"))
                                    {
                                        bonyAnim.SetTrigger("notDance");
                                    }
                                    personalizationManager.PgirlCircleTransform.gameObject.GetComponent<Animator>()
                                        .SetTrigger("celebration");

                                    var robotAnim1 = personalizationManager.ProbotCircleTransform.gameObject
                                        .GetComponent<Animator>();
                                    if (robotAnim1.GetCurrentAnimatorStateInfo(0).IsName("Robot_celebracion"))
                                    {
                                        robotAnim1.SetTrigger("notDance");
                                    }

                                    break;
                                default:
                                    FModHandler.Play("event:/UserInteface/PickRobot");
                                    FModHandler.Stop("event:/UserInteface/PickBoy");
                                    FModHandler.Stop("event:/UserInteface/PickGirl");
                                    var boyAnim = personalizationManager.PboyCircleTransform.gameObject.GetComponent<Animator>();
                                    if (boyAnim.GetCurrentAnimatorStateInfo(0).IsName("_male_celebration_v4"))
                                    {
                                        boyAnim.SetTrigger("notDance");
                                    }
                                    var girlAnim1 = personalizationManager.PgirlCircleTransform.gameObject.GetComponent<Animator>();
                                    if (girlAnim1.GetCurrentAnimatorStateInfo(0).IsName("_female_celebration_v2"))
                                    {
                                        girlAnim1.SetTrigger("notDance");
                                    }
                                    personalizationManager.ProbotCircleTransform.gameObject.GetComponent<Animator>()
                                        .SetTrigger("celebration");
                                    break;
                            }

                            // Ends the turn: the blocker hides and Move accepts input again.
                            blocker.SetActive(move = false);
                        }));
                }
            }
        }

        /// <summary>
        /// Animates one figure over 0.5 s. Its angle moves by sense × 120, and its height and scale
        /// blend toward front (y 0, scale 1) or back (y 0.15, scale 0.5) values. The angle is then
        /// wrapped, and the figure and shadow are turned to face the slot they landed in. output
        /// runs last.
        /// </summary>
        private IEnumerator MoveCoroutine(CircleTransform circleTransform, int sense,
            CircleTransform circleTransformShadow, Action output = null)
        {
            Transform circleTransformTransform = circleTransform.gameObject.transform;

            float initialYLocalPosition = circleTransformTransform.localPosition.y;
            // A figure reaches the front when it sits 120 degrees before 270 in the turn's
            // direction: at 150 for sense +1 (150 + 120 = 270) or at 30 for sense -1 (30 − 120 =
            // −90, wrapped to 270). The 1-degree tolerance absorbs float drift.
            float finalYLocalPosition = sense == 1
                ? Math.Abs(150f - circleTransform.Pangle) < 1f ? 0 : 0.15f
                : Math.Abs(30f - circleTransform.Pangle) < 1f
                    ? 0
                    : 0.15f;

            Vector3 initialLocalScale = circleTransformTransform.localScale;
            Vector3 finalLocalScale = sense == 1
                ? Math.Abs(150f - circleTransform.Pangle) < 1f
                    ? Vector3.one
                    : new Vector3(0.5f, 0.5f, 0.5f)
                : Math.Abs(30f - circleTransform.Pangle) < 1f
                    ? Vector3.one
                    : new Vector3(0.5f, 0.5f, 0.5f);

            Transform circleTransformShadowTransform = circleTransformShadow.gameObject.transform;

            Vector3 initialLocalScaleShadow = circleTransformShadowTransform.localScale;
            // Every branch gives (0.15, 0.1, 0.1), so the shadow ends at that scale whichever slot
            // the figure lands in.
            Vector3 finalLocalScaleShadow = sense == 1
                ? Math.Abs(150f - circleTransform.Pangle) < 1f
                    ? new Vector3(0.15f, 0.1f, 0.1f)
                    : new Vector3(0.15f, 0.1f, 0.1f)
                : Math.Abs(30f - circleTransform.Pangle) < 1f
                    ? new Vector3(0.15f, 0.1f, 0.1f)
                    : new Vector3(0.15f, 0.1f, 0.1f);

            // Runs alongside this loop and switches layer and shadow color for this figure; the
            // front figure's switch waits the same 0.5 s.
            StartCoroutine(SelectedCharacter(sense, circleTransform, circleTransformShadow));

            float initialAngle = circleTransform.Pangle;
            // One step is 120 degrees, so three steps bring a figure back to where it started.
            // Example: 270 + 120 = 390, wrapped to 30 below.
            float finalAngle = circleTransform.Pangle + sense * 120;

            float startTime = Time.time;

            // Linear blend by elapsed time. At 0.25 s the fraction is 0.5, so an angle going 150
            // to 270 reads 210. The values are snapped to their finals after the loop, whatever
            // the last frame's fraction was.
            while (Time.time <= startTime + 0.5f)
            {
                circleTransformTransform.localPosition = new Vector3(circleTransformTransform.localPosition.x,
                    initialYLocalPosition +
                    (finalYLocalPosition - initialYLocalPosition) * ((Time.time - startTime) / 0.5f),
                    circleTransformTransform.localPosition.z);
                circleTransformTransform.localScale = initialLocalScale +
                                                      (finalLocalScale - initialLocalScale) *
                                                      ((Time.time - startTime) / 0.5f);
                circleTransform.Pangle = initialAngle +
                                         (finalAngle - initialAngle) * ((Time.time - startTime) / 0.5f);

                circleTransformShadowTransform.localScale = initialLocalScaleShadow +
                                                            (finalLocalScaleShadow - initialLocalScaleShadow) *
                                                            ((Time.time - startTime) / 0.5f);

                yield return null;
            }

            // Snapping to the exact final values keeps Pangle at whole multiples the equality
            // checks below can match.
            circleTransformTransform.localPosition = new Vector3(circleTransformTransform.localPosition.x,
                finalYLocalPosition, circleTransformTransform.localPosition.z);
            circleTransformTransform.localScale = finalLocalScale;
            circleTransform.Pangle = finalAngle;

            // Wraps the two out-of-range results back onto the circle: 30 − 120 = −90 becomes 270,
            // and 270 + 120 = 390 becomes 30.
            if (finalAngle < 0)
            {
                circleTransform.Pangle = 270;
            }

            if (finalAngle > 360)
            {
                circleTransform.Pangle = 30;
            }

            // Side slots are angled toward the front: 30 turns the figure to y −45 and 150 to y
            // 45. The shadow gets x −80 with the figure's y and z negated. At 270 both face
            // straight ahead.
            if (circleTransform.Pangle == 30)
            {
                circleTransformTransform.gameObject.transform.localEulerAngles = new Vector3(0, -45, 0);
                circleTransformShadowTransform.gameObject.transform.localEulerAngles = new Vector3(-80,
                    -circleTransformTransform.gameObject.transform.localEulerAngles.y,
                    -circleTransformTransform.gameObject.transform.localEulerAngles.z);
            }

            if (circleTransform.Pangle == 150)
            {
                circleTransformTransform.gameObject.transform.localEulerAngles = new Vector3(0, 45, 0);
                circleTransformShadowTransform.gameObject.transform.localEulerAngles = new Vector3(-80,
                    -circleTransformTransform.gameObject.transform.localEulerAngles.y,
                    -circleTransformTransform.gameObject.transform.localEulerAngles.z);
            }

            if (circleTransform.Pangle == 270)
            {
                circleTransformTransform.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                circleTransformShadowTransform.gameObject.transform.localEulerAngles = new Vector3(-80, 0, 0);
            }

            circleTransformShadowTransform.localScale = finalLocalScaleShadow;

            output?.Invoke();
        }

        /// <summary>
        /// For the figure arriving at the front, its rotation is zeroed at once, and after 0.5 s
        /// (the length of the move) its shadow turns opaque cyan and its children go to the
        /// SelectedCharacter layer. Every other figure switches at once to a half-transparent white
        /// shadow and the Default layer.
        /// </summary>
        private IEnumerator SelectedCharacter(int sense, CircleTransform character, CircleTransform characterShadow)
        {
            if (sense == 1)
            {
                if (Math.Abs(150f - character.Pangle) < 1f)
                {
                    character.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                    yield return new WaitForSeconds(0.5f);
                    characterShadow.gameObject.GetComponent<SpriteRenderer>().color = new Color(0, 1, 1, 1f);
                    ChangeLayers(character.gameObject, "SelectedCharacter");
                }
                else
                {
                    characterShadow.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
                    ChangeLayers(character.gameObject, "Default");
                }
            }
            else
            {
                if (Math.Abs(30f - character.Pangle) < 1f)
                {
                    character.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                    yield return new WaitForSeconds(0.5f);
                    characterShadow.gameObject.GetComponent<SpriteRenderer>().color = new Color(0, 1, 1, 1f);
                    ChangeLayers(character.gameObject, "SelectedCharacter");
                }
                else
                {
                    characterShadow.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
                    ChangeLayers(character.gameObject, "Default");
                }
            }
        }

        /// <summary>
        /// Sets the named layer on every descendant of character, depth first through recursion.
        /// The root object's own layer is not changed. A null object ends the walk.
        /// </summary>
        private void ChangeLayers(GameObject character, String Layer)
        {
            if (character == null)
            {
                return;
            }

            foreach (Transform childTransform in character.transform)
            {
                if (childTransform == null)
                {
                    continue;
                }

                childTransform.gameObject.layer = LayerMask.NameToLayer(Layer);
                ChangeLayers(childTransform.gameObject, Layer);
            }
        }


        /// <summary>
        /// Raises OnCleanList and re-enables the send button.
        /// </summary>
        public void OncleanList()
        {
            OnCleanList?.Invoke();
            buttonSendQuestion.interactable = true;
        }

        /// <summary>
        /// Moves from the item tabs to the question panel. The name must not be empty. It stops any
        /// celebration, stores the current figure and shadow rotations and the camera's far clip in
        /// toPersonalization so the way back can restore them, then faces the figure forward,
        /// switches to lantern mode and resumes questions already answered.
        /// </summary>
        public void ToCustomization()
        {
            if (nameInputField.text == "")
            {
                // The banner's output methods move the title onto the banner when it opens and
                // back under its usual parent when it closes, so the title shows over the name
                // error.
                Banners.BannerContainer._Instance.SetOutputMethod("Name Error", 0, () =>
                {
                    titleName.SetParent(Banner._Instance.transform);
                }, () =>
                {
                    titleName.SetParent(parentNamePersonalization);
                });

                Banners.BannerContainer._Instance.StartSequence("Name Error");

                return;
            }

            // In web mode the chosen kind is written into LogConfiguration's personalization
            // before the questions start.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                LogConfiguration.instance.Ppersonalization.sex = (int)personalizationManager.Pcharacter;
            }

            panelCustomizacion.gameObject.SetActive(false);
            panelPersonalizacion.gameObject.SetActive(true);

            // Any figure still in its celebration state gets "return", so the figures leave that
            // state before the question view.
            var boyAntr = personalizationManager.PboyCircleTransform.gameObject.GetComponent<Animator>();
            if (boyAntr.GetCurrentAnimatorStateInfo(0).IsName("_male_celebration_v4"))
            {
                boyAntr.SetTrigger("return");
            }
            var girlAntr = personalizationManager.PgirlCircleTransform.gameObject.GetComponent<Animator>();
            if (girlAntr.GetCurrentAnimatorStateInfo(0).IsName("_female_celebration_v2"))
            {
                girlAntr.SetTrigger("return");
            }
            var robotAntr = personalizationManager.ProbotCircleTransform.gameObject.GetComponent<Animator>();
            if (robotAntr.GetCurrentAnimatorStateInfo(0).IsName("Robot_celebracion"))
            {
                robotAntr.SetTrigger("return");
            }

            // Captured before the clip plane is cut to 2.3 below, so toPersonalization can restore
            // the value in use now.
            float cameraClipPlane = cmCharacter.farClipPlane;

            switch (personalizationManager.Pcharacter)
            {
                case Character.Type.boy:
                    Vector3 initialBoyCircleTransformLocalEulerAngles = personalizationManager.PboyCircleTransform
                        .gameObject.transform
                        .localEulerAngles;
                    Vector3 initialBoyShadowLocalEulerAngles = personalizationManager.PboyShadowCircleTransform.gameObject
                        .transform
                        .localEulerAngles;
                    // The closure captures the animator and the rotations read just above. On the
                    // way back it sends "notAttack" only if the figure is in state "_v1", restores
                    // panels, rotations and clip plane, returns to idle mode and re-shows the
                    // figure.
                    toPersonalization = () =>
                    {
                        if (boyAntr.GetCurrentAnimatorStateInfo(0).IsName("_v1"))
                        {
                            boyAntr.SetTrigger("notAttack");
                        }
                        panelCustomizacion.gameObject.SetActive(true);
                        panelPersonalizacion.gameObject.SetActive(false);
                        personalizationManager.PboyCircleTransform.gameObject.transform.localEulerAngles =
                            initialBoyCircleTransformLocalEulerAngles;
                        personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles =
                            initialBoyShadowLocalEulerAngles;
                        cmCharacter.farClipPlane = cameraClipPlane;
                        personalizationManager.ChangeToIdleMode();
                        personalizationManager.PboyCircleTransform.gameObject.SetActive(true);
                    };
                    break;
                case Character.Type.girl:
                    Vector3 initialGirlCircleTransformLocalEulerAngles = personalizationManager.PgirlCircleTransform
                        .gameObject.transform
                        .localEulerAngles;
                    Vector3 initialGirlShadowLocalEulerAngles = personalizationManager.PgirlShadowCircleTransform
                        .gameObject.transform
                        .localEulerAngles;
                    toPersonalization = () =>
                    {
                        if (girlAntr.GetCurrentAnimatorStateInfo(0).IsName("_v1"))
                        {
                            girlAntr.SetTrigger("notAttack");
                        }
                        panelCustomizacion.gameObject.SetActive(true);
                        panelPersonalizacion.gameObject.SetActive(false);
                        personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles =
                            initialGirlCircleTransformLocalEulerAngles;
                        personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles =
                            initialGirlShadowLocalEulerAngles;
                        cmCharacter.farClipPlane = cameraClipPlane;
                        personalizationManager.ChangeToIdleMode();
                        personalizationManager.PgirlCircleTransform.gameObject.SetActive(true);
                    };
                    break;
                default:
                    Vector3 initialRobotCircleTransformLocalEulerAngles = personalizationManager.ProbotCircleTransform
                        .gameObject.transform
                        .localEulerAngles;
                    Vector3 initialRobotShadowLocalEulerAngles = personalizationManager.ProbotShadowCircleTransform
                        .gameObject.transform
                        .localEulerAngles;
                    toPersonalization = () =>
                    {
                        if (robotAntr.GetCurrentAnimatorStateInfo(0).IsName("_v1"))
                        {
                            robotAntr.SetTrigger("notAttack");
                        }
                        panelCustomizacion.gameObject.SetActive(true);
                        panelPersonalizacion.gameObject.SetActive(false);
                        personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles =
                            initialRobotCircleTransformLocalEulerAngles;
                        personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles =
                            initialRobotShadowLocalEulerAngles;
                        cmCharacter.farClipPlane = cameraClipPlane;
                        personalizationManager.ChangeToIdleMode();
                        personalizationManager.ProbotCircleTransform.gameObject.SetActive(true);
                    };
                    break;
            }

            // Faces the chosen figure straight ahead for the question view, keeping its shadow's x
            // and z tilt.
            switch (personalizationManager.Pcharacter)
            {
                case Character.Type.boy:
                    personalizationManager.PboyCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                    break;
                case Character.Type.girl:
                    personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.x, 0,
                            personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                    break;
                default:
                    personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles = Vector3.zero;
                    personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles =
                        new Vector3(
                            personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles.x,
                            0, personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles.z);
                    break;
            }

            cmCharacter.farClipPlane = 2.3f;
            personalizationManager.ChangeToLanternMode();

            Banners.BannerContainer._Instance.StartSequence("First Questions");

            // Resumes saved progress. With initialQuestions = 2 the loop hides panel 0, shows 1,
            // hides 1, shows 2, leaving panel 2 visible and question set to 2. The light is
            // restored from the saved color, with false as its second argument.
            if (GameData.Current.initialQuestions > 0)
            {
                for (int i = 0; i < GameData.Current.initialQuestions; i++)
                {
                    questions[i].SetActive(false);
                    questions[i + 1].SetActive(true);
                }

                question = GameData.Current.initialQuestions;
                personalizationManager.AddLight(new Color(GameData.Current.r, GameData.Current.g,
                        GameData.Current.b, 1), false);
            }
        }

        /// <summary>
        /// Must follow ToCustomization; with no stored action the Invoke call throws
        /// NullReferenceException. The action is cleared so it runs only once per trip.
        /// </summary>
        public void ToPersonalization()
        {
            toPersonalization.Invoke();
            toPersonalization = null;
        }

        /// <summary>
        /// Entry point for the send and continue button; the work runs as a coroutine because
        /// answers wait on a light delay and web calls.
        /// </summary>
        public void ToCity()
        {
            StartCoroutine(ToCityCoroutine());
        }

        /// <summary>
        /// Each call advances at most one question and then stops, so the button is pressed once
        /// per question. Once the questions are done (or already done) it saves the chosen slot and
        /// changes scene: locally through a file, on the web through a chain of requests and saves
        /// where each step starts only after the one before succeeds.
        /// </summary>
        public IEnumerator ToCityCoroutine()
        {
            // Personalized means the file exists in local mode, or, in web mode, that the item tab
            // panel is active rather than the question panel.
            bool personalized = Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local
                ? File.Exists(Application.persistentDataPath + "/Ulumina Personalization.json")
                : panelCustomizacion.gameObject.activeSelf;
            // Read once here so the nested save callbacks below use this instance.
            var baseInventory = FlatInventory.instance;

            // Resets the world music pause parameter and the city objects and music buses to full
            // volume before leaving.
            FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0f);
            FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1);
            FModHandler.SetBusVolume("bus:/MUSIC", 1);

            if (!personalized)
            {
                // Questions 0 to 3 can only be sent once the remaining points read "0", meaning
                // they are all spent. The light shows the strongest answer color for 1.05 s before
                // the send. In local mode nothing is sent and the question advances straight away.
                if (question < 4)
                {
                    // Questions 1 - 4
                    if (personalizationManager._PointsText.text == "0")
                    {
                        // Disabled until the question advances, so repeated presses during the
                        // 1.05 s wait or the request do not send twice.
                        buttonSendQuestion.interactable = false;
                        Color color = questions[question].GetComponent<QuestionPersonalization>().GetGreater();

                        personalizationManager.AddLight(color, true);
                        yield return new WaitForSeconds(1.05f);

                        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
                        {
                            // In web mode the answer is posted first and the question only
                            // advances in the success callback. If the post fails, onSuccess never
                            // runs and the same panel stays.
                            SendQuestion(questions[question], () =>
                            {
                                questions[question].SetActive(false);
                                question++;
                                questions[question].SetActive(true);

                                // Saves progress and the light color, so ToCustomization can
                                // resume at this question with the same light.
                                GameData.Current.initialQuestions++;
                                GameData.Current.r = color.r;
                                GameData.Current.g = color.g;
                                GameData.Current.b = color.b;
                                GameData.Save(null, null, false);
                                buttonSendQuestion.interactable = true;
                            });
                        }
                        else
                        {
                            questions[question].SetActive(false);
                            question++;
                            questions[question].SetActive(true);

                            GameData.Current.initialQuestions++;
                            GameData.Current.r = color.r;
                            GameData.Current.g = color.g;
                            GameData.Current.b = color.b;
                            GameData.Save(null, null, false);
                            buttonSendQuestion.interactable = true;
                        }
                    }
                    else
                    {
                        Banners.BannerContainer._Instance.StartSequence("Send Warning");
                        Debug.Log("Primero");
                    }

                    yield break;
                }

                // Last question (index 4). All points must again be spent. In web mode the answer
                // is posted, and on success question becomes 5 and the coroutine runs again, this
                // time passing both checks and reaching the final save. In local mode it falls
                // through to the save now.
                if (question < 5)
                {
                    if (personalizationManager._PointsText.text != "0")
                    {
                        Banners.BannerContainer._Instance.StartSequence("Send Warning");
                        Debug.Log("Segundo");
                        yield break;
                    }

                    if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
                    {
                        SendQuestion(questions[question], () =>
                        {
                            question++;
                            StartCoroutine(ToCityCoroutine());
                        });
                        yield break;
                    }
                }
            }

            // When the web save flag is set, the question count is forced to 5, marking the
            // questions as complete.
            if (Configuration._Instance._IsWebSaved)
            {
                GameData.Current.initialQuestions = 5;
            }

            GameData.Save(null, null, false);

            // Takes the button that was just pressed from the event system and disables it until
            // an error handler re-enables it. This needs a selected object; with none, the
            // GetComponent call throws NullReferenceException.
            Button button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
            button.interactable = false;

            // Only the chosen character's slot receives the name; the other two slots keep theirs.
            switch (personalizationManager.Pcharacter)
            {
                case Character.Type.boy:
                    personalizationManager.Pboy.name = nameInputField.text;
                    break;
                case Character.Type.girl:
                    personalizationManager.Pgirl.name = nameInputField.text;
                    break;
                case Character.Type.robot:
                    personalizationManager.Probot.name = nameInputField.text;
                    break;
            }

            // Local mode: the chosen slot is written as JSON to the personalization file, which is
            // also what the personalized check above looks for.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
            {
                string json = null;
                switch (personalizationManager.Pcharacter)
                {
                    case Character.Type.boy:
                        json = JsonConvert.SerializeObject(personalizationManager.Pboy);
                        File.WriteAllText(Application.persistentDataPath + "/Ulumina Personalization.json", json);
                        break;
                    case Character.Type.girl:
                        json = JsonConvert.SerializeObject(personalizationManager.Pgirl);
                        File.WriteAllText(Application.persistentDataPath + "/Ulumina Personalization.json", json);
                        break;
                    case Character.Type.robot:
                        json = JsonConvert.SerializeObject(personalizationManager.Probot);
                        File.WriteAllText(Application.persistentDataPath + "/Ulumina Personalization.json", json);
                        break;
                }

                // LogConfiguration gets a fresh object parsed from the same JSON, not the slot
                // itself, so later edits to the slot do not change it.
                LogConfiguration.instance.Ppersonalization =
                    JsonConvert.DeserializeObject<Personalization>(json);

                // The two inventory saves run one after the other, and the scene changes only
                // after the second finishes.
                baseInventory.Save(() =>
                {
                    Craft.Inventory.GetInventory().Save(() =>
                    {
                        Resources.Load<SceneRedirector>("Scene Redirector").ToTutorial();
                    });
                });
            }
            else
            {
                // Web mode: the chosen slot is serialized for the request body.
                string sPersonalization = null;
                switch (personalizationManager.Pcharacter)
                {
                    case Character.Type.boy:
                        sPersonalization = JsonConvert.SerializeObject(personalizationManager.Pboy);
                        break;
                    case Character.Type.girl:
                        sPersonalization = JsonConvert.SerializeObject(personalizationManager.Pgirl);
                        break;
                    case Character.Type.robot:
                        sPersonalization = JsonConvert.SerializeObject(personalizationManager.Probot);
                        break;
                }
                blocker.SetActive(true);

                // With no LogConfiguration there is no token to post with, so a new object
                // carrying an empty personalization is created and the tutorial scene loads
                // without sending anything.
                if (LogConfiguration.instance == null)
                {
                    new GameObject("Log Configuration",
                            new Type[] { typeof(LogConfiguration) }).GetComponent<LogConfiguration>()
                        .Ppersonalization = new Personalization();
                    Resources.Load<SceneRedirector>("Scene Redirector").ToTutorial();
                }
                else
                {
                    // WebHeaderCollection.Add(string) takes the "name:value" form, so this adds an
                    // access-token header carrying the stored token.
                    WebHeaderCollection headers = new WebHeaderCollection
                    {
                        { "access-token:" + LogConfiguration.instance.Ptoken }
                    };

                    // On success the sent JSON becomes LogConfiguration's personalization. Then
                    // come the inventory saves, the money load, the personalizationEnded flag and
                    // a GameData save, each starting inside the previous callback. Every failure
                    // handler re-enables the button and hides the blocker.
                    Rest._Instance.POST("Personalization", sPersonalization,
                        (obj) =>
                        {
                            Debug.Log("Set Personalization: 200");
                            LogConfiguration.instance.Ppersonalization =
                        JsonConvert.DeserializeObject<Personalization>(sPersonalization);

                            baseInventory.Save(() =>
                            {
                                Craft.Inventory.GetInventory().Save(() =>
                                {
                                    Money.Pinstance.Load(() => {
                                        GameData.Current.personalizationEnded = true;
                                        GameData.Save(() => {
                                            // A name without a '#' part (Split gives one piece)
                                            // has not yet been tagged, so the "hash" endpoint is
                                            // called and its reply supplies the name. Example:
                                            // "Player" splits into one piece and is sent, while
                                            // "Player#12" splits into two and goes straight to the
                                            // scene change.
                                            if (LogConfiguration.instance.Ppersonalization.name.Split('#').Length < 2)
                                            {
                                                headers = new WebHeaderCollection
                                                {
                                                    { "access-token:" + LogConfiguration.instance.Ptoken }
                                                };
                                                    
                                                Rest._Instance.POST("hash", null,
                                                    (nestedObj) => {
                                                        Debug.Log("Send Hash: 200");
                                                        // The reply is parsed twice: the outer dictionary's
                                                        // "body" entry is itself a JSON string, which is
                                                        // parsed again to read "name".
                                                        Dictionary<string, string>
                                                            response = Rest.ToDicitionary((string)nestedObj);

                                                        LogConfiguration.instance.Ppersonalization.name =
                                                            Rest.ToDicitionary(response["body"])["name"];

                                                        // Outside a tutorial run the next scene is the
                                                        // tutorial; in a tutorial run it is ToUlumina1.
                                                        if (!GameData.Current._Tutorial)
                                                        {
                                                            Resources.Load<SceneRedirector>("Scene Redirector")
                                                                .ToTutorial();
                                                        }
                                                        else
                                                        {
                                                            Resources.Load<SceneRedirector>("Scene Redirector")
                                                                .ToUlumina1();
                                                        }
                                                    },
                                                    (nestedObj) => {
                                                        Debug.Log($"Send Hash Error: {(string)nestedObj}");
                                                        button.interactable = true;
                                                        blocker.SetActive(false);
                                                        ErrorReceiver.ViewError((string)nestedObj);
                                                    }, headers: headers, timeout: 5, showLoading: false);
                                            }
                                            else
                                            {
                                                if (!GameData.Current._Tutorial)
                                                {
                                                    Resources.Load<SceneRedirector>("Scene Redirector")
                                                        .ToTutorial();
                                                }
                                                else
                                                {
                                                    Resources.Load<SceneRedirector>("Scene Redirector")
                                                        .ToUlumina1();
                                                }
                                            }
                                        }, ()=> { Debug.Log("GameData Save Error"); button.interactable = true; blocker.SetActive(false); });
                                    });

                                });
                            });
                        },
                     (obj) =>
                     {
                         // Failed personalization post: the button and blocker are reset so the
                         // player can retry, and the error is shown.
                         button.interactable = true;
                         blocker.SetActive(false);
                         Debug.Log($"Set Personalization Error: {(string)obj}");
                         ErrorReceiver.ViewError((string)obj);
                     }, headers: headers, timeout: 5, showLoading: false);
                }
            }
        }

        /// <summary>
        /// Posts one question's answers to "answers" with the access-token header. The body is
        /// built by hand as {"id":"…","answers":[…]}, with the id sent as a quoted string and each
        /// answer as a bare number. onSuccess runs only on a successful reply; a failure logs and
        /// shows the error without calling it.
        /// </summary>
        private void SendQuestion(GameObject question, Action onSuccess = null)
        {
            QuestionPersonalization questionPersonalization = question.GetComponent<QuestionPersonalization>();

            string json = "{";
            // The id is 14 plus the panel's sibling index. Example: sibling index 2 with answer
            // values 1, 0 and 3 gives {"id":"16","answers":[1,0,3]}. With no answer entries the
            // array is empty.
            json += "\"id\":\"" + (14 + question.GetComponent<RectTransform>().GetSiblingIndex()) + "\",";
            json += "\"answers\":[";
            for (int option = 0; option < questionPersonalization._MyArrayDrops.Length; option++)
            {
                // Commas go between values only, never after the last one, so the array stays
                // valid JSON.
                json += questionPersonalization._MyArrayDrops[option].value + (option < questionPersonalization._MyArrayDrops.Length - 1 ? "," : "");
            }

            json += "]";
            json += "}";

            WebHeaderCollection headers = new WebHeaderCollection
            {
                { "access-token:" + LogConfiguration.instance.Ptoken }
            };

            Rest._Instance.POST("answers", json,
                    (obj) =>
                    {
                        // The log recomputes the same id as the body, 14 plus the sibling index.
                        Debug.Log("Save Answer " + (14 + question.GetComponent<RectTransform>().GetSiblingIndex()) + ": 200");
                        onSuccess?.Invoke();
                    },
                (obj) =>
                {
                    Debug.Log($"Save Answer Error: {(string)obj}");
                    ErrorReceiver.ViewError((string)obj);
                }, headers: headers, timeout: 5, showLoading: false);
        }
    }
}
