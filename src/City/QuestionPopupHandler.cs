/*
 * Popup handler for a question placed in the city. When its popup initialises it wires the close
 * button to hide the popup, loads the configured question file with its parameters, and subscribes
 * to the send event. On send it records the question as answered under this object's indexer id,
 * then hides this object. The answer is stored only when the configuration selects web saving.
 */
using UnityEngine;
using UnityEngine.UI;

namespace City
{
    [RequireComponent(typeof(GameObjectIndexer))]
    public class QuestionPopupHandler : PopupHandler
    {
        public static GameObject question;
        #region Serialized fields
        [Attributes.Title("Question")]
        [SerializeField]
        private string questionPath;

        [SerializeField]
        private string[] questionParams;
        #endregion

        #region Properties
        public GameObject Prefab { get => popupPrefab; set => popupPrefab = value; }
        #endregion

        private GameObject instance;
        public override void InitCallback(GameObject instance)
        {
            this.instance = instance;
            question = gameObject;
            QuestionContainer qContainer = instance.GetComponentInChildren<QuestionContainer>();
            Button closeBtn = instance.transform.Q<Button>("CloseButton");
            if (closeBtn != null)
            {
                closeBtn?.onClick.AddListener(FindObjectOfType<UIManager>().HidePopUp);
            }
            
            
            if (qContainer != null)
            {
                // The parameters are passed along with the path, so one question file can be shown
                // with different values.
                qContainer.LoadQuestion(questionPath, questionParams);
                qContainer.OnSent += SaveQuestionState;
            }
        }
        public void DesactiveteCloseBtn()
        {
            instance.GetComponentInChildren<QuestionContainer>().DesactivateCloseBtn();
        }

        #region Controller methods
        public bool ValidateQuestion(string path)
        {
            // True when a TextAsset exists at this path under Resources.
            return Resources.Load<TextAsset>(path) != null;
        }
        private void SaveQuestionState()
        {
            string id = GetComponent<GameObjectIndexer>().id;
            Configuration cfgOnLoad = Resources.Load<Configuration>("Configuration");

            if (cfgOnLoad.Psave == Configuration.Save.web)
            {
                // Updates an existing entry or adds a new one, so an id is never added twice.
                if (GameData.Current._UnansweredQuestions.ContainsKey(id))
                {
                    GameData.Current._UnansweredQuestions[id] = false;
                }
                else
                {
                    GameData.Current._UnansweredQuestions.Add(id, false);
                }
            }
            // The object is hidden whether or not the answer was stored.
            gameObject.SetActive(false);
        }
        #endregion
    }
}
