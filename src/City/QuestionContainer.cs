/*
 * Shows one question from the Resources folder "Questions/" and submits the player's choice.
 * LoadQuestion reads the JSON into a Question and hands it to SetUi. SetUi creates one option per
 * answer option and, when a value prefab is set, one value per answer value. Options report
 * changes to EvaluateOptions, which raises OnAnswer or OnCancelAnswer. Send reloads the question
 * file for its id, turns the current UI state into a JSON body, and either posts it to the
 * "answers" endpoint or, for local saves, reports success at once. UnSetUI destroys what SetUi
 * created.
 */
using System;
using System.Net;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Attributes;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace City
{
    public class QuestionContainer : MonoBehaviour
    {
        [SerializeField]
        private string questionId;
        private int ID { get; set; }
        [SerializeField]
        private bool initializeOnAwake;
        [SerializeField, Title("UI")]
        private TextMeshProUGUI questionTxt;
        [SerializeField]
        private GameObject answerOptionPrefab;
        [SerializeField]
        private RectTransform answerOptionsContainer;
        [SerializeField]
        private GameObject answerValuePrefab;
        [SerializeField]
        private RectTransform answerValuesContainer;
        [SerializeField]
        private GameObject closeBtn;

        private int initialAnswerValues;

        private AnswerOption[] options;

        private const string QUESTION_BANK_PATH = "Questions/";
        private event Action<int[]> onAnswered;
        private event Action onCancelAnswer;
        private event Action onSent;

        /// <param name="answerResults">
        /// Array resulting from the evaluation of the answer option scripts.
        /// <br><b><i>1</i></b> = Answer was placed in the correct position</br>
        /// <br><b><i>0</i></b> = No answer was placed</br>
        /// <br><b><i>-1</i></b> = Answer was placed in the wrong position</br>
        /// </param>
        public event Action<int[]> OnAnswer
        {
            add
            {
                // These accessors keep each handler subscribed at most once. Adding a delegate
                // that is already in the list is ignored, and removing one that isn't there does
                // nothing. OnCancelAnswer and OnSent work the same way.
                if (onAnswered == null || !onAnswered.GetInvocationList().Contains(value))
                    onAnswered += value;
            }
            remove
            {
                if (onAnswered != null && onAnswered.GetInvocationList().Contains(value))
                    onAnswered -= value;
            }
        }

        public event Action OnCancelAnswer
        {
            add
            {
                if (onCancelAnswer == null || !onCancelAnswer.GetInvocationList().Contains(value))
                    onCancelAnswer += value;
            }
            remove
            {
                if (onCancelAnswer != null && onCancelAnswer.GetInvocationList().Contains(value))
                    onCancelAnswer -= value;
            }
        }

        public event Action OnSent
        {
            add
            {
                if (onSent == null || !onSent.GetInvocationList().Contains(value))
                    onSent += value;
            }
            remove
            {
                if (onSent != null && onSent.GetInvocationList().Contains(value))
                    onSent -= value;
            }
        }

        public event Action OnUISeted;
        public event Action OnAnswersReseted;

        private void Awake()
        {
            // The literal "550" is passed as the only format argument, so a {0} in the question
            // text is replaced by it.
            if (initializeOnAwake)
                LoadQuestion(questionId, "550");
        }

        /// <summary>
        /// Carrega uma pergunta da Question Bank pelo id da questão.
        /// <br></br>
        /// O arquivo da pergunta deve ser um <b>Json</b> com os ids das respostas na respostas em ordem decrescente.
        /// </summary>
        public void LoadQuestion(string id, params string[] titleReplacements)
        {
            if (this.questionId != id)
                this.questionId = id;

            // Resources.Load takes the path without an extension. A missing asset only logs an
            // error and leaves the current UI untouched.
            TextAsset textFile = Resources.Load<TextAsset>(QUESTION_BANK_PATH + id);
            if (textFile == null)
                Debug.LogError($"Question \"{id}\" NOT FOUND!");
            else
            {
                Question q = JsonConvert.DeserializeObject<Question>(textFile.text);
                ID = q.id;
                // string.Format throws a FormatException if the question text refers to more
                // placeholders than titleReplacements supplies.
                questionTxt.text = string.Format(q.question, titleReplacements);

                Configuration config = Resources.Load<Configuration>("Configuration");

                // For question 21 under web saves, the options come from Question21 instead of the
                // file. isTwentyOne tells Send to map the chosen text back to an id.
                if (config.Psave == Configuration.Save.web && q.id == 21)
                {
                    isTwentyOne = true;
                    q.answerOptions = Question21.instance.answerOptions;
                }
                SetUi(q);
            }


        }

        public void LoadQuestionFromDevourer(string id)
        {
            if (this.questionId != id)
                this.questionId = id;

            TextAsset textFile = Resources.Load<TextAsset>(QUESTION_BANK_PATH + id);
            if (textFile == null)
                Debug.LogError($"Question \"{id}\" NOT FOUND!");
            else
            {
                Question q = JsonConvert.DeserializeObject<Question>(textFile.text);
                // With no arguments, string.Format still parses braces, so text containing {0}
                // throws. Unlike LoadQuestion, this path leaves ID unchanged.
                questionTxt.text = string.Format(q.question);
                SetUi(q);
            }
        }
        /// <summary>
        /// Carrega uma pergunta passada como parâmetro.
        /// </summary>
        /// <param name="q">Pergunta que será aberta</param>
        public void LoadQuestion(Question q, params string[] titleReplacements)
        {
            // questionId is not set here, so Send reloads the file named by the last id and
            // submits that file's id.
            questionTxt.text = string.Format(q.question, titleReplacements);
            SetUi(q);
        }

        public bool isTwentyOne;
        private void SetUi(Question q, bool send = false)
        {
            options = new AnswerOption[q.answerOptions.Length];
            for (int i = 0; i < q.answerOptions.Length; i++)
            {
                var answerOptText = q.answerOptions[i];
                
                    // Question 21 gets a four-column grid of 600 by 600 cells. The same layout is
                    // applied again on each pass of the loop.
                    if (q.id == 21)
                    {
                        GridLayoutGroup grid = answerOptionsContainer.gameObject.GetComponent<GridLayoutGroup>();
                        grid.cellSize = new Vector2(600f, 600f);
                        grid.constraintCount = 4;
                    }
                

                var go = Instantiate(answerOptionPrefab, answerOptionsContainer);

                options[i] = go.GetComponent<AnswerOption>();
                // Every option starts at -1, so EvaluateOptions reports a cancel until all options
                // have reached 0 or more.
                options[i].result = -1;
                options[i].onUpdatedAnswer += EvaluateOptions;
                go.transform.Q<TextMeshProUGUI>("answerOptionTxt").text = answerOptText;
                // Recorded so that UnSetUI can destroy it later.
                listDestroyAnswerOpt.Add(go);

                AnswerButton ab = go.GetComponent<AnswerButton>();

                if (ab != null)
                {
                    // Clicking an option re-enables every child button and disables only the
                    // clicked one. The disabled button is how Send finds the selected answer. The
                    // send button is scaled up at the same time.
                    ab.onClick = () =>
                    {
                        for (int k = 0; k < answerOptionsContainer.childCount; k++)
                        {
                            answerOptionsContainer.GetChild(k).gameObject.GetComponent<Button>().interactable = true;
                        }
                        ab.gameObject.GetComponent<Button>().interactable = false;
                        LeanTween.scale(sendBtn, Vector3.one, .5f).setEaseOutElastic();
                    };
                }
            }

            for (int i = 0; i < q.answerValues.Length; i++)
            {
                if (answerValuePrefab != null)
                {
                    int val = i;
                    var go = Instantiate(answerValuePrefab, answerValuesContainer);

                    var aVal = go.GetComponentInChildren<AnswerValue>();
                    // Each value gets its index in answerValues. A prefab instance without an
                    // AnswerValue is destroyed.
                    if (aVal != null) aVal.value = val;
                    else { Destroy(go); }

                    var valTxt = go.transform.Q<TextMeshProUGUI>("ValueText");
                    if (valTxt != null)
                    {
                        valTxt.text = q.answerValues[i];
                        listDestroyAnswerValues.Add(go);
                    }
                    // Recomputed on each pass; it ends as the container's child count minus one.
                    // For example, five children give 4, which Send uses as the number of entries
                    // in the answers array.
                    initialAnswerValues = answerValuesContainer.childCount - 1;
                }
            }

            OnUISeted?.Invoke();
        }


        public void UnSetUI()
        {
            // Destroys only the objects that SetUi recorded; the lists keep their references.
            if (listDestroyAnswerOpt != null && listDestroyAnswerValues != null)
            {
                for (int i = 0; i < listDestroyAnswerOpt.Count; i++)
                {
                    Destroy(listDestroyAnswerOpt[i]);
                }
                for (int i = 0; i < listDestroyAnswerValues.Count; i++)
                {
                    Destroy(listDestroyAnswerValues[i]);
                }
            }
        }

        private List<GameObject> listDestroyAnswerOpt = new List<GameObject>();
        private List<GameObject> listDestroyAnswerValues = new List<GameObject>();

        public void DesactivateCloseBtn()
        {
            closeBtn.SetActive(false);
        }

        void LateUpdate()
        {
            // Runs every frame so the values container's layout reflects any child added or moved
            // in that frame.
            if (answerValuesContainer != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(answerValuesContainer);
        }

        [SerializeField, Title("Components")]
        private GameObject sendBtn;
        [SerializeField]
        private Dragger dragger;
        void EvaluateOptions()
        {
            // Counts options with a result of 0 or more. Only when that count covers all options
            // is the results array raised, in option order. For example, results 1, 0, 1 raise
            // OnAnswer with [1, 0, 1], while 1, -1, 1 raise OnCancelAnswer.
            if (options.Count(x => x.result >= 0) >= options.Length)
                onAnswered?.Invoke(options.Select(x => x.result).ToArray());
            else
                onCancelAnswer?.Invoke();
        }
        public void ResetAnswers()
        {
            // Listeners hear about the reset before the draggables are moved.
            OnAnswersReseted?.Invoke();
            for (int i = 0; i < answerOptionsContainer.childCount; i++)
            {
                var d = answerOptionsContainer.GetChild(i).GetComponentInChildren<SimpleDraggable>(true);

                // Each draggable is grabbed with this container's Dragger and then dropped with
                // null targets, so it goes through its own grab and drop handling without a
                // destination.
                d?.OnGrab(dragger);
                if (d != null)
                    d.OnDrop(null, null, "");
            }
        }
        public void Send(bool close, Action BeforeSaveSuccess = null, Action BeforeSaveFail = null)
        {

            // The body is built by joining strings, giving for example
            // {"id":"7","answers":[2,4,1,0]}. The id is written as a JSON string.
            string json = "{";

            TextAsset textFile = Resources.Load<TextAsset>(QUESTION_BANK_PATH + questionId);
            if (textFile == null)
            {
                Debug.LogError($"Question \"{questionId}\" NOT FOUND!");
            }
            else
            {
                string content = textFile.text;
                Question q = JsonConvert.DeserializeObject<Question>(content);

                json += "\"id\":\"" + q.id.ToString() + "\",";

                if (answerValuePrefab != null)
                {
                    // Drag-and-drop mode reads the first four option children in reverse order, so
                    // the container must hold at least four. The first child's result lands in
                    // answers[3].
                    int[] answers = new int[4];

                    answers[3] = answerOptionsContainer.GetChild(0).GetComponentInChildren<AnswerOption>(true).result;
                    answers[2] = answerOptionsContainer.GetChild(1).GetComponentInChildren<AnswerOption>(true).result;
                    answers[1] = answerOptionsContainer.GetChild(2).GetComponentInChildren<AnswerOption>(true).result;
                    answers[0] = answerOptionsContainer.GetChild(3).GetComponentInChildren<AnswerOption>(true).result;

                    json += "\"answers\":[";
                    Debug.Log($"Initial Answer Values : {initialAnswerValues}");
                    // For each value index i, the entry is the 1-based position j + 1 whose result
                    // equals i, or 0 if none matches. For example, answers [2, 0, -1, 1] with 4
                    // values give i=0 → 2, i=1 → 4, i=2 → 1 and i=3 → 0, so the array is
                    // [2,4,1,0].
                    for (int i = 0; i < initialAnswerValues; i++)
                    {
                        var added = false;
                        for (int j = 0; j < answers.Length; j++)
                        {
                            if (answers[j] == i)
                            {
                                json += ((j + 1).ToString() + (i < initialAnswerValues - 1 ? "," : ""));
                                added = true;
                                break;
                            }
                        }
                        if (!added)
                        {
                            json += (0.ToString() + (i < initialAnswerValues - 1 ? "," : ""));
                        }
                    }
                    json += "]";
                }
                else
                {
                    // Button mode takes the first non-interactable option, which is the one
                    // AnswerButton disabled on click, and sends its 1-based position. If no option
                    // is disabled, no answers entry is written.
                    for (int i = 0; i < answerOptionsContainer.childCount; i++)
                    {
                        if (answerOptionsContainer.GetChild(i).gameObject.GetComponent<Button>().interactable == false)
                        {
                            if (isTwentyOne)
                            {
                                // For question 21, the id is looked up in
                                // Question21.twentyOneAnswersIds by the text of the option's
                                // second child. The flag is then cleared, so later sends use
                                // positions again.
                                json += "\"answers\":[" + Question21.twentyOneAnswersIds[answerOptionsContainer.GetChild(i).gameObject.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text] + "]";
                                isTwentyOne = false;
                            }
                            else
                            {
                                json += "\"answers\":[" + ((i + 1).ToString()) + "]";
                            }
                            break;
                        }
                    }
                }

                json += "}";

                Configuration config = Resources.Load<Configuration>("Configuration");
                if (config.Psave == Configuration.Save.web)
                {
                    // Web saves post with the player's access token as a header. On success, the
                    // "_AnsweredQuestions" goal goes up by 1, OnSent fires and QuestionCounter
                    // adds one. On failure, the error text goes to ErrorReceiver.
                    WebHeaderCollection hd = new WebHeaderCollection
                        {
                            "access-token:" + LogConfiguration.instance.Ptoken
                        };
                    Rest._Instance.POST("answers", json, (object obj) =>
                    {
                        Debug.Log($"Save Answer {q.id.ToString()}: 200");
                        BeforeSaveSuccess?.Invoke();
                        GoalsController.ModifieGoalsValues("_AnsweredQuestions", 1);
                        onSent?.Invoke();

                        QuestionCounter.instance.Add();

                    },
                    (object obj) => 
                    {
                        Debug.Log($"Save Answer Error: {(string)obj}");
                        BeforeSaveFail?.Invoke();
                        ErrorReceiver.ViewError((string)obj);

                    }, hd);

                }
                else
                {
                    // Local saves report success straight away, raising OnSent before the success
                    // callback, which is the reverse of the web order.
                    onSent?.Invoke();
                    BeforeSaveSuccess?.Invoke();
                    print("Save Local");
                }

                // The close step doesn't depend on the save result. It acts only in the scenes
                // named "Ulumina 1" and "Ulumina 2".
                if (close)
                {
                    Scene scene = SceneManager.GetActiveScene();

                    if (scene.name == "Ulumina 1" || scene.name == "Ulumina 2")
                    {
                        FindObjectOfType<UIManager>().HidePopUp();

                        if (QuestionPopupHandler.question != null)
                        {
                            Destroy(QuestionPopupHandler.question);
                        }
                        else Debug.Log("Question dosent exist");
                    }

                }
            }

        }
    }
}
