/*
 * Drives a question panel of four dropdowns in which the player assigns M and N to two of them.
 * Each dropdown change first resets any other dropdown that holds the same choice. It then scales
 * the send button in only when both M and N are chosen somewhere. Send builds a JSON answer with
 * the fixed id 23 and the dropdown indices. When the configuration saves to the web, it posts that
 * answer; on success it opens the reward popup, saves the figure question state and counts the
 * answer.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Net;
using System;
using Attributes;
using City;

public class ImageQuestionManager : MonoBehaviour
{
    #region PUBLIC ATTRIBUTES
    [Title("Burttons to select")]
    [SerializeField] TMP_Dropdown[] arrayDropDowns;

    public TMP_Dropdown[] _MyArrayDrops { get { return arrayDropDowns; } }
    [SerializeField] private GameObject buttonSendQuestion;

    [SerializeField] private float buttonInTime;
    [SerializeField] private LeanTweenType easeIn;
    #endregion
    #region PRIVATE ATTRIBUTES

    private QuestionFiguresPopUpHandler missionPrefab;

    private UIManager uIManager;

    private bool mIsAnswered;
    private bool nIsAnswered;
    #endregion

    #region MONOBEHAVIOUR METHODS

    void Awake()
    {
        // At Awake this needs an object tagged "Canvas City" carrying a UIManager, plus a
        // QuestionFiguresPopUpHandler somewhere in the scene.
        uIManager = GameObject.FindGameObjectWithTag("Canvas City").gameObject.GetComponent<UIManager>();
        missionPrefab = FindObjectOfType<QuestionFiguresPopUpHandler>(); 
    }

    void Start()
    {
        // Exactly four dropdowns are wired by index, so arrayDropDowns needs at least four
        // entries. The int argument is ignored, and each dropdown's own value is read instead.
        arrayDropDowns[0].onValueChanged.AddListener((int a) =>
        {
            Verify(arrayDropDowns[0]);
            CheckCompleteResponse();
        });

        arrayDropDowns[1].onValueChanged.AddListener((int a) =>
        {
            Verify(arrayDropDowns[1]);
            CheckCompleteResponse();
        });

        arrayDropDowns[2].onValueChanged.AddListener((int a) =>
        {
            Verify(arrayDropDowns[2]);
            CheckCompleteResponse();
        });

        arrayDropDowns[3].onValueChanged.AddListener((int a) =>
        {
            Verify(arrayDropDowns[3]);
            CheckCompleteResponse();
        });
    }

    #endregion

    /// <summary>
    /// Hides the question panel
    /// </summary>
    public void ClosePanel()
    {
        uIManager.HidePopUp();
    }

    /// <summary>
    /// Shows the send button once both M and N have been selected
    /// </summary>
    void CheckCompleteResponse()
    {
        // The flags are recomputed from scratch on each call, and once a flag is set, later
        // dropdowns in the loop cannot clear it. For example, values 0,2,1,0 set both flags and
        // show the button, while 1,0,0,0 sets only M and hides it.
        mIsAnswered = false;
        nIsAnswered = false;
        for (int i = 0; i < 4; i++)
        {
            if (!mIsAnswered)
            {
                mIsAnswered = arrayDropDowns[i].value == 1;
            }

            if (!nIsAnswered)
            {
                nIsAnswered = arrayDropDowns[i].value == 2;
            }

        }

        if (mIsAnswered && nIsAnswered)
        {
            // Showing scales the button to one with the ease, while hiding scales it to zero in
            // half the time.
            LeanTween.scale(buttonSendQuestion, Vector3.one, buttonInTime).setEase(easeIn);
        }
        else
        {
            LeanTween.scale(buttonSendQuestion, Vector3.zero, buttonInTime / 2);
        }
    }

    /// <summary>
    /// Resets any other drop menu that has the same option selected
    /// </summary>
    /// <param name="currentDrop"></param>
    void Verify(TMP_Dropdown currentDrop)
    {
        // Dropdowns are told apart by GameObject name, so two dropdowns with the same name never
        // reset each other.
        for (int i = 0; i < 4; i++)
        {
            if (currentDrop.name != arrayDropDowns[i].name)
            {
                // A change back to index 0 also matches every other dropdown at 0 and resets it.
                // Assigning value fires that dropdown's own listener, so Verify and
                // CheckCompleteResponse run again for it.
                if(currentDrop.value == arrayDropDowns[i].value)
                {
                    List<string> message = new List<string>()
                    {
                        "Selecione una opción",
                        "M",
                        "N",
                    };

                    // The options are rebuilt with the same three entries in the same order, so
                    // index 1 stays M and index 2 stays N, as CheckCompleteResponse expects.
                    arrayDropDowns[i].ClearOptions();
                    arrayDropDowns[i].AddOptions(message);
                    arrayDropDowns[i].value = 0;
                }
            }
        }
    }

    /// <summary>
    /// Sends the selected responses
    /// </summary>
    public void Send()
    {
        Save(GetReward);
    }

    void Save(Action OnBeforeSaveSucess)
    {
        // The JSON is built by string concatenation; for example, values 1,2,0,0 give
        // {"id":"23","answers":[1,2,0,0]}.
        var A = "{";
        {
            A += "\"id\":\"" + "23" + "\"" + ",";
            A += "\"answers\":[";

            for (int i = 0; i < arrayDropDowns.Length; i++)
            {
                // The comma is left off after the last entry so the array stays valid JSON.
                A += (arrayDropDowns[i].value.ToString() + (i < arrayDropDowns.Length - 1 ? "," : ""));
            }

            A += "]";

        }


        A += "}";

        // Any other save mode sends nothing, leaves the panel open and grants no reward.
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            var headers = new WebHeaderCollection()
            {
                "access-token:" + LogConfiguration.instance.Ptoken
            };

            // On success, GetReward runs first, then the figure state is saved and the question
            // counter is incremented.
            Rest._Instance.POST("answers", A, (object obj) =>
            {
                Debug.Log("Save Answer 23: 200");
                OnBeforeSaveSucess?.Invoke();
                missionPrefab.SaveQuestionStateFigures();
                QuestionCounter.instance.Add();
            },
            (object obj) =>
            {
                Debug.Log("Save Answer 23 Error: " + (string)obj);
                ErrorReceiver.ViewError((string)obj);
            },
            headers, 5, true);

            // The panel closes as soon as the request is issued, before its result arrives.
            ClosePanel();
        }
    }

    /// <summary>
    /// Gets the scripts involved in reward giving reward popup and adds the reward to the players score
    /// </summary>
    void GetReward()
    {
        QuestionRewardPopup._Instance.Open(null);
    }
}
