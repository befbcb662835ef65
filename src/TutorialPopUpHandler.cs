/*
 * Tutorial popup that shows instructions and then either a claim button, which saves tutorial
 * progress, or a close-only layout. InitCallback sets up each instance: it finds the tutorial
 * helpers, picks the button layout from PfirstClaim and the instance name, then fills in text and
 * image from typetutorial. For tutorial index 1, closing the popup starts the "Tutorial Question"
 * banner sequence. That sequence opens a question popup and chains banner callbacks until progress
 * is saved and OnActiveMovement re-enables movement.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopUpHandler : PopupHandler, ICharacterSuscribe
{
    /// <summary>
    /// Chooses the title, text, image and claim-button setup in SetInstructions.
    /// </summary>
    [SerializeField] private TypeTutorial typetutorial;
    /// <summary>
    /// Passed to TutorialInitializer.SaveState and iaTutorial.GoToPosition; a value of 1 also makes
    /// closing start the question sequence.
    /// </summary>
    [SerializeField] private int tutorialIndex;
    [SerializeField] private PopupHandler question;
    /// <summary>
    /// Set by NextBanner. When true, SetSequence does nothing and InitCallback may pick the
    /// close-only layout.
    /// </summary>
    bool firstClaim;
    public bool PfirstClaim { get => firstClaim; set => firstClaim = value; }
    /// <summary>
    /// OnUnactiveMovement is banner step 0's output and runs again when the reward popup closes;
    /// OnActiveMovement runs after step 2's save completes.
    /// </summary>
    public System.Action OnActiveMovement { get; set; }
    public System.Action OnUnactiveMovement { get; set; }

    private Transform btnClose;
    private Button btnClaim;
    private Transform claimT;
    private Transform btnOk;
    private Tutorial.UIManagerTutorial uimanagerTutorial;
    private IATutorial iaTutorial;

    public override void InitCallback(GameObject instance)
    {
        iaTutorial = FindObjectOfType<IATutorial>();
        // Needs an object tagged Canvas City that has a UIManagerTutorial; without it the lookup
        // returns null and GetComponent throws.
        uimanagerTutorial = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<Tutorial.UIManagerTutorial>();

        uimanagerTutorial.PmyTutorialPopUpHandler = transform.gameObject; //me guardo referencia del objeto actual

        var t = instance.transform;

        var txt_title = t.Q<TextMeshProUGUI>("txtTitle");
        var txt_instruction = t.Q<TextMeshProUGUI>("Text Instructions");
        var imgMinigame = t.Q<Image>("Image Minigame");

        claimT = t.Q<RectTransform>("BtnClaimMoney");
        btnClaim = claimT.GetComponent<Button>();

        Debug.Log($"First Claim: {PfirstClaim}");

        // The instance named InstructionPopUpTutorialTransport always keeps the claim layout; any
        // other instance switches to close-only once PfirstClaim is true.
        if(!(instance.name == "InstructionPopUpTutorialTransport") && PfirstClaim)
        {
            claimT.localScale = Vector3.zero;

            // Buttons are found by sibling position: OK sits one after BtnClaimMoney and close
            // sits two after, so reordering the hierarchy changes which objects are used.
            btnClose = claimT.parent.GetChild(claimT.GetSiblingIndex() + 2);
            btnOk = claimT.parent.GetChild(claimT.GetSiblingIndex() + 1);
                       
            var child = btnOk.GetChild(0).gameObject;
            // Because child is btnOk's first child, its parent is btnOk itself.
            var okButtonTransform = child.GetComponent<RectTransform>().parent;
            var okButtonObject = okButtonTransform.gameObject;

            okButtonObject.SetActive(true);
            child.GetComponent<TextMeshProUGUI>().text = "Cerrar";

            if (!btnOk.GetComponent<Button>().interactable)
                btnOk.GetComponent<Button>().interactable = true;

            var closeButtonObject = claimT.parent.GetChild(claimT.GetSiblingIndex() + 2).gameObject;
            closeButtonObject.SetActive(false);

            // Lets ExitController trigger HidePopUp; HidePopUp unregisters itself.
            City.ExitController.AddAction(HidePopUp);
        }
        else
        {
            // Claim layout: restores full scale and interactability, undoing any earlier zero
            // scale on this object.
            claimT.localScale = Vector3.one;
            btnClaim.interactable = true;
        }

        SetInstructions(txt_title, txt_instruction, imgMinigame, t.Q<Button>("CloseBtn"));
    }

    public override void HidePopUp()
    {
        // Unregisters first so the exit action does not fire again, then simulates clicks on OK
        // and close so their existing listeners do the closing.
        City.ExitController.RemoveAction(HidePopUp);

        btnOk.GetComponent<Button>().onClick.Invoke();
        btnClose.GetComponent<Button>().onClick.Invoke();
    }

    private void NextBanner()
    {
        // Besides advancing the banner, marks the first claim done, so closing no longer restarts
        // the sequence.
        Banners.BannerContainer._Instance.NextBanner("Tutorial Question");
        firstClaim = true;
    }

    private void SetSequence()
    {
        // Only tutorial 1 runs the question sequence, and only before the first claim.
        if (tutorialIndex == 1)
        {
            if (firstClaim == false)
            {
                FModHandler.SetBusVolume("bus:/ObjetosCiudad", 0.2f);
                // Step 0's output disables movement, and its callback opens the question popup
                // after a short delay.
                Banners.BannerContainer._Instance.SetOutputMethod("Tutorial Question", 0, OnUnactiveMovement);
                Banners.BannerContainer._Instance.SetCallback("Tutorial Question", 0, () => { StartCoroutine(AwaitQuestion()); });
                FModHandler.SetBusVolume("bus:/ObjetosCiudad", 0.2f);
                Banners.BannerContainer._Instance.StartSequence("Tutorial Question");

            }           
        }
    }

    private IEnumerator AwaitQuestion()
    {
        // WaitForSeconds uses scaled time, so this delay stalls while time scale is 0.
        yield return new WaitForSeconds(.25f);
        (question as City.QuestionPopupHandler).ShowPopUp();
        (question as City.QuestionPopupHandler).DesactiveteCloseBtn();
        Banner._Instance.DesactiveBlocker();

        // The null check relies on Unity treating a destroyed object as null, so NextBanner is
        // skipped if this handler is gone by the time OnOpen fires.
        City.QuestionRewardPopup.OnOpen += () => { if (this != null) Invoke(nameof(NextBanner), 0.8f); };          
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 0.2f);
        // The reward popup starts unclickable until step 1's callback enables it.
        City.QuestionRewardPopup._Instance.SetClickeable(false);

        // Step 1 turns off the reward popup's money and VFX updates, focuses the UI, and makes
        // closing the popup advance the banner and disable movement.
        Banners.BannerContainer._Instance.SetCallback("Tutorial Question", 1, ()=> 
        {
            City.QuestionRewardPopup._Instance.SetClickeable(true);
            City.QuestionRewardPopup._UpdateMoney = false;
            City.QuestionRewardPopup._UpdateAnswersVfx = false;
            City.FocusObjectUI.instance.FocusUI(true);
            City.QuestionRewardPopup.OnClose += () => { Banners.BannerContainer._Instance.NextBanner("Tutorial Question"); OnUnactiveMovement?.Invoke(); };
        });
        // Step 2 registers QuestionCounter.instance.AddSix and a save. When the save completes,
        // the callback moves iaTutorial, refreshes money, shows the VFX, restores full
        // ObjetosCiudad volume, re-enables movement, plays the claim sound and drops the SaveState
        // listener.
        Banners.BannerContainer._Instance.SetOutputMethod("Tutorial Question", 2, QuestionCounter.instance.AddSix, () =>
        {
            MonoBehaviourSingleton<TutorialInitializer>.Instance.SaveState(tutorialIndex, () =>
            {
                iaTutorial.GoToPosition(tutorialIndex, false, true);
                uimanagerTutorial._UIManagerGeneral.UpdateMoney();
                MonoBehaviourSingleton<QuestionVfx>.Instance.ShowVfx();
                FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1f);
                OnActiveMovement?.Invoke();
                FModHandler.Play("event:/UserInteface/Reclamar");
                btnClaim.onClick.RemoveListener(SaveState);
            });
        });
    }

    private void SetInstructions(TextMeshProUGUI title, TextMeshProUGUI instruction, Image imageMinigame, Button closeBtn)
    {
        // Removing before adding keeps SetSequence registered only once when InitCallback runs
        // again on the same button.
        if (closeBtn)
        {
            closeBtn.onClick.RemoveListener(SetSequence);
        }
        if (closeBtn)
        {
            closeBtn.onClick.AddListener(SetSequence);
        }

        // Each claim click saves progress; the save callbacks remove this listener again.
        btnClaim.onClick.AddListener(SaveState);
        btnClaim.gameObject.SetActive(true);

        switch (typetutorial)
        {
            case TypeTutorial.Mision:
                title.text = "Preguntas";
                instruction.text = "Lee la instrucción para saber qué debes hacer con los recuadros de cada pregunta. \n¡Respóndelas para ganar recompensas!";
                imageMinigame.sprite = Resources.Load<Sprite>("Tutorial Images/drag-drop_mini-tutos");
                // The mission tutorial hides the claim button and shows its next sibling, the OK
                // button, in its place.
                btnClaim.gameObject.SetActive(false);
                btnClaim.gameObject.GetComponent<RectTransform>().parent.GetChild(btnClaim.gameObject.GetComponent<RectTransform>().GetSiblingIndex() + 1).gameObject.SetActive(true);
                break;
            case TypeTutorial.Minigames:
                title.text = "Minijuegos";
                instruction.text = "Estos símbolos indican dónde puedes entrar a uno de los minijuegos disponibles. \nPrueba tus habilidades y consigue recompensas.";
                imageMinigame.sprite = Resources.Load<Sprite>("Tutorial Images/taxi_mini-tutos");
                break;
            case TypeTutorial.Devourers:
                title.text = "Nebulosos";
                instruction.text = "En Ulúmina todo funciona con luz... pero ten cuidado, estos seres tratarán de robártela. \n¡Están haciendo estragos por todo Ulúmina! Por suerte puedes ahuyentarlos con tu lámpara.";
                imageMinigame.sprite = Resources.Load<Sprite>("Tutorial Images/devorador_mini-tutos");
                break;
            case TypeTutorial.Chest:
                title.text = "Cofres";
                instruction.text = "Hallaste un cofre. \nEn ellos encontrarás diferentes ítems que podrás usar en el juego. \n¡Anímate a encontrarlos todos!";
                imageMinigame.sprite = Resources.Load<Sprite>("Tutorial Images/cofre_mini-tutos");
                break;
            case TypeTutorial.Translates:
                title.text = "Paraderos";
                instruction.text = "Los paraderos te ayudan a moverte rápidamente por Ulúmina. \nDirígete a uno de ellos y selecciona el destino al que deseas dirigirte.";
                imageMinigame.sprite = Resources.Load<Sprite>("Tutorial Images/traslados_mini-tutos");                
                // The transport tutorial shows the claim button but disabled.
                btnClaim.interactable = false;
                break;
            case TypeTutorial.SavePoint:
                title.text = "Puntos de guardado";
                instruction.text = "En estos puntos puedes guardar tu avance obtenido hasta el momento. \nAsegúrate de salvar tu información antes de salir del juego.";
                imageMinigame.sprite = Resources.Load<Sprite>("Tutorial Images/save_tutorial");
                break;
        }
    }

    /// <summary>
    /// Saves progress for tutorialIndex. When the save completes, moves iaTutorial to that position
    /// and removes every claim listener, so further clicks save nothing.
    /// </summary>
    private void SaveState()
    {
        MonoBehaviourSingleton<TutorialInitializer>.Instance.SaveState(tutorialIndex, () =>
        {
            iaTutorial.GoToPosition(tutorialIndex, false, true);
            btnClaim.onClick.RemoveAllListeners();
        });
    }
}
