/*
 * Shows a yes/no question whose send button scales in while either toggle is on. Send closes the
 * popup first, then, in web save mode, posts two answers in sequence: "Qmale", then "Qfemale". The
 * second post starts only after the first succeeds, and the reward popup opens only after both
 * succeed. Either failure logs the error and shows it through ErrorReceiver, which ends the chain.
 */
using System.Net;
using Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using City;

public class QuestionHM {
    public string[] question;
}

public class QuestionHMManager : MonoBehaviour {
    [Title("Information")]
    [SerializeField] private TextMeshProUGUI txtQuestion;
    [SerializeField] private Toggle yes;
    [SerializeField] private Toggle no;
    [SerializeField] private GameObject sendBtn;

    Question51 questionToClose;

    private void Start()
    {
        yes.isOn = false;
        no.isOn = false;
        sendBtn.transform.localScale = Vector3.zero;
        // Both toggles share this check, so the button grows over 0.2 s when either is on and
        // shrinks when both are off.
        yes.onValueChanged.AddListener((_) => {
            LeanTween.scale(sendBtn, (yes.isOn || no.isOn) ? Vector3.one : Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutQuad);
        });
        no.onValueChanged.AddListener((_) => {
            LeanTween.scale(sendBtn, (yes.isOn || no.isOn) ? Vector3.one : Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutQuad);
        });

        questionToClose = FindObjectOfType<Question51>();

        // The question text comes from Question51 only in web save mode.
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            txtQuestion.text = Question51.instance.question;
        }
    }

    public void Close()
    {
        yes.onValueChanged.RemoveListener((_) => {
            LeanTween.scale(sendBtn, (yes.isOn || no.isOn) ? Vector3.one : Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        });
        no.onValueChanged.RemoveListener((_) => {
            LeanTween.scale(sendBtn, (yes.isOn || no.isOn) ? Vector3.one : Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        });

        if (SceneManager.GetActiveScene().name == "Ulumina 1" || SceneManager.GetActiveScene().name == "Ulumina 2")
        {
            FindObjectOfType<City.UIManager>().HidePopUp();
        }
    }

    public void Send()
    {
        Close();
        Save(GetReward);
    }

    void Save(System.Action OnBeforeSaveSucess)
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            string data = "{";
            data += "\"id\":\"Qmale\",";
            // The matching gender's entry sends 1 or 0 from the yes toggle, and the other entry
            // sends 3. For example, gender "hombre" with yes on sends Qmale [1] and then Qfemale
            // [3].
            data += "\"answers\":[" + (Question51.instance.gender == "hombre" ? (yes.isOn ? "1" : "0") : "3");
            data += "]";
            data += "}";
            // The same token header is used for both posts.
            var headers = new WebHeaderCollection();
            headers.Add("access-token:" + LogConfiguration.instance.Ptoken);
            Rest._Instance.POST("answers", data, (obj) =>
            {
                Debug.Log("Save Answer Qmale: 200");
                // The question state is saved and the counter incremented after each successful
                // post.
                questionToClose.SaveQuestionState51();
                data = "{";
                data += "\"id\":\"Qfemale\",";
                data += "\"answers\":[" + (Question51.instance.gender != "hombre" ? (yes.isOn ? "1" : "0") : "3");
                data += "]";
                data += "}";

                QuestionCounter.instance.Add();

                Rest._Instance.POST("answers", data, (_) => {
                    Debug.Log("Save Answer Qfemale: 200");
                    // The callback passed to Save runs only after the second post succeeds.
                    OnBeforeSaveSucess?.Invoke();
                    questionToClose.SaveQuestionState51();
                    QuestionCounter.instance.Add();
                }, (obje) => {
                    Debug.Log("Save Answer Error: " + obje);
                    ErrorReceiver.ViewError((string)obje);
                }, headers);
            }, (obj) =>
            {
                Debug.Log("Save Answer Error: " + obj);
                ErrorReceiver.ViewError((string)obj);
            }, headers);
        }
    }

    private void GetReward()
    {
        QuestionRewardPopup._Instance.Open(null);
    }
}
