/*
 * Runs a question screen in which the player ranks four answers by picking doors one after
 * another. FillQuestion loads a question from a JSON text resource. SelectDoor records each pick
 * through StoreAnswer, raises OnClickDoor, flashes the door and starts the frontal-door tween.
 * MooveDoorsGeneral then takes the picked door out of its group. After every fourth pick,
 * ReturnDoors sends the ranking as JSON and either loads the next question or closes the frontal
 * doors. counterQuestion, questionsLoaded, allAnswers and value are shared by these coroutines, so
 * picks must run through this chain in order.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Attributes;
using UnityEngine.EventSystems;

namespace City
{
    public class AscensorManager : MonoBehaviour
    {
        public delegate void ClickDoor(int value);
        /// <summary>
        /// Raised with the picked door's sibling index under its parent, not its index in
        /// listDoors.
        /// </summary>
        public event ClickDoor OnClickDoor;

        private const float FRONTAL_DOOR_UP_POSY = -3910f;
        
        /// <summary>
        /// Never assigned here, yet used as the start or end Y of the frontal-door tweens.
        /// </summary>
        private float FRONTAL_DOOR_DOWN_POSY;
       

        #region References
        [SerializeField] private RectTransform frontalRDoor;
        [SerializeField] private RectTransform frontalLDoor;

        private Image backGround;

        [Title("Group Doors")]
        [SerializeField] private RectTransform doors;
        [SerializeField] private float timeTweenDown;
        [SerializeField] private float positionYToMove;
        [SerializeField] private AnimationCurve curveYmovement;

        [Title("Single Door")]
        [SerializeField] private Color colorToOpenDoor;
        [SerializeField] private Color colorClose;
        [SerializeField] private float positionToMoveDoor;
        [SerializeField] private float timeTweenDoor;
        [SerializeField] private AnimationCurve curveToOpenDoor;
        [SerializeField] private AnimationCurve curveChangeColor;
        [SerializeField] private RectTransform[] frontalDoors;

        [Title("Contruction Question")]
        [SerializeField] private TextMeshProUGUI txtTitle;
        [SerializeField] private TextMeshProUGUI[] txtAnswers;

        [SerializeField] private string[] questions;

        [Title("FeedBacks")]
        [SerializeField] private TextMeshProUGUI txtLevel;
        /// <summary>
        /// Turned on in SelectDoor and off in MooveDoorsGeneral, so it stays active while a pick is
        /// animating.
        /// </summary>
        [SerializeField] private RectTransform bloocker;

        [Title("AutoFill")]
        [SerializeField] private List<RectTransform> listDoors;
        [SerializeField] private List<Vector2> initialPositions;

        [Title("Inside faro panel")]
        [SerializeField] private RectTransform panelInsideFaro;
        [SerializeField] private Transform parentFeedBack;
       

        #endregion

        private int counterQuestion;
        private int questionsLoaded;

        /// <summary>
        /// One row per question, indexed by questionsLoaded; each row holds the rank given to each
        /// door in listDoors order.
        /// </summary>
        private List<List<int>> allAnswers;

        private QuestionLighthouse qFaro;

        /// <summary>
        /// Holds two IDs, indexed by question number in AnswersToJsonFormat.
        /// </summary>
        private int[] questionsIDs;

        /// <summary>
        /// With a 1080 canvas width, frontalDoorsSize is 572.4, so this is 253.8. That leaves each
        /// half's inner edge 32.4 past the centre, so the two halves overlap.
        /// </summary>
        private float FRONTAL_DOOR_OPEN_POSX { get { return (screenWidth - frontalDoorsSize) * 0.5f; } }

        /// <summary>
        /// With a 1080 width this is 826.2 × 0.98 = 809.676, which puts the halves out to the
        /// sides; FINAL uses 0.93 and gives 768.366.
        /// </summary>
        private float FRONTAL_DOOR_CLOSED_POSX { get { return (frontalDoorsSize + screenWidth) * 0.5f * 0.98f; } }

        private float FRONTAL_DOOR_FINAL_POSX { get { return (frontalDoorsSize + screenWidth) * 0.5f * 0.93f; } }

        private float frontalDoorsSize;
        private float screenWidth;

        public string[] Pquestions { get => questions; set => questions = value; }

        #region Scripting API

        private void Awake()
        {
            backGround = GetComponent<Image>();

            questionsIDs = new int[2];
            allAnswers = new List<List<int>>();
            questionsLoaded = 0;
            counterQuestion = 0;

            // Both lists are built from the direct children of doors, in hierarchy order, before
            // any door is detached.
            foreach (Transform doorl in doors)
            {
                initialPositions.Add(doorl.transform.GetComponent<RectTransform>().localPosition);
                listDoors.Add(doorl.transform.GetComponent<RectTransform>());
            }

        }

        private void Start()
        {
            // Runs in Start, after every Awake, and reads the width of the first CanvasScaler rect
            // under the root. All the frontal-door X positions depend on this value.
            screenWidth = transform.root.GetComponentInChildren<CanvasScaler>().GetComponent<RectTransform>().sizeDelta.x;

            // Each half is 53% of the width, so together they are 6% wider than the screen.
            frontalDoorsSize = (screenWidth * 0.5f) * 1.06f;

            foreach (RectTransform fDoor in frontalDoors)
            {
                fDoor.sizeDelta = new Vector2(frontalDoorsSize, fDoor.sizeDelta.y);
            }
        }

        #endregion

        public int PquestionsLoaded { get => questionsLoaded; set => questionsLoaded = value; }
        
        private int counterLevel = 1;
       
        public int[] _QuestionsIDs { get => questionsIDs; set => questionsIDs = value; }

        public void FillQuestion(string route)
        {
            // Resets the pick count for the new question. The ReturnDoors call below only runs if
            // questionsLoaded was set negative through PquestionsLoaded.
            counterQuestion = 0;

            if(questionsLoaded < 0)
            {
                StartCoroutine(ReturnDoors(doors));
            }

            // Hidden until a frontal-door sequence scales it back to one.
            panelInsideFaro.localScale = Vector3.zero;
            qFaro = JsonConvert.DeserializeObject<QuestionLighthouse>(Resources.Load<TextAsset>(route).text);

            txtTitle.text = qFaro.question;

            // Fills as many labels as txtAnswers has, so qFaro.answers must have at least that
            // many entries.
            for (int i = 0; i < txtAnswers.Length; i++)
            {
                txtAnswers[i].text = qFaro.answers[i];
            }
        }

        #region Logic
        public void SelectDoor(GameObject door)
        {
            // Ignores picks once the panel reports completion, and also while more than one touch
            // is down.
            if (panelInsideFaro.GetComponent<LighthousePanel>()._IsCompleted) return;

            if (Input.touchCount > 1) return;


            RectTransform rightDoor = door.transform.Q<RectTransform>("Rigth Door");
            RectTransform leftDoor = door.transform.Q<RectTransform>("Left Door");
            foreach (RectTransform item in rightDoor)
            {
                item.GetComponent<Image>().color = colorToOpenDoor;
            }

            foreach (RectTransform item in leftDoor)
            {
                item.GetComponent<Image>().color = colorToOpenDoor;
            }

            // Raised before the animation starts; the answer is stored last, after the level label
            // and blocker are updated.
            OnClickDoor?.Invoke(door.transform.GetSiblingIndex());

            StartCoroutine(MoveDoor(rightDoor, leftDoor, door));
            
            counterLevel++;
            txtLevel.text = "Nivel " + counterLevel;
            bloocker.gameObject.SetActive(true);

            StoreAnswer(door);
        }

        private IEnumerator MoveDoor(RectTransform rDoor, RectTransform lDoor, GameObject door)
        {
            // Runs in parallel with the flash below; a null panel means the content behind the
            // doors is shown again partway through.
            StartCoroutine(MoveFrontalDoors(timeTweenDown, null));

            FModHandler.Play("event:/Tower/DoorBack");

            LeanTween.moveX(rDoor, positionToMoveDoor, timeTweenDoor * 0.5f).setEase(curveToOpenDoor);
            LeanTween.moveX(lDoor, -positionToMoveDoor, timeTweenDoor * 0.5f).setEase(curveToOpenDoor);

            // Three 0.2 s steps alternate the door parts between colorClose and colorToOpenDoor,
            // ending on colorClose, before the door is removed.
            yield return new WaitForSeconds(0.2f);

            foreach (RectTransform item in rDoor)
            {
                item.GetComponent<Image>().color = colorClose;
            }

            foreach (RectTransform item in lDoor)
            {
                item.GetComponent<Image>().color = colorClose;
            }

            yield return new WaitForSeconds(0.2f);
            foreach (RectTransform item in rDoor)
            {

                item.GetComponent<Image>().color = colorToOpenDoor;

            }

            foreach (RectTransform item in lDoor)
            {
                item.GetComponent<Image>().color = colorToOpenDoor;
            }

            yield return new WaitForSeconds(0.2f);

            foreach (RectTransform item in rDoor)
            {
                item.GetComponent<Image>().color = colorClose;

            }

            foreach (RectTransform item in lDoor)
            {
                item.GetComponent<Image>().color = colorClose;
            }

            StartCoroutine(MooveDoorsGeneral(door));
        }

        #endregion

        #region Frontal Doors

        /// <summary>
        /// goUpwards null or true starts the halves at DOWN Y and lifts them to UP; false does the
        /// reverse. With a panel given, that panel is closed at the end and the doors' parent is
        /// hidden.
        /// </summary>
        public IEnumerator MoveFrontalDoors(float timeToStart, LighthousePanel faro, bool? goUpwards = null)
        {
            yield return new WaitForSeconds(timeToStart);

            frontalLDoor.gameObject.SetActive(true);

            FModHandler.Play("event:/Tower/DoorFront");

            frontalRDoor.localPosition = new Vector3(FRONTAL_DOOR_CLOSED_POSX,
                goUpwards == null || goUpwards == true ? FRONTAL_DOOR_DOWN_POSY : FRONTAL_DOOR_UP_POSY,
                frontalRDoor.localPosition.z);

            frontalLDoor.localPosition = new Vector3(-FRONTAL_DOOR_CLOSED_POSX,
                goUpwards == null || goUpwards == true ? FRONTAL_DOOR_DOWN_POSY : FRONTAL_DOOR_UP_POSY,
                frontalLDoor.localPosition.z);

            LeanTween.moveX(frontalRDoor, FRONTAL_DOOR_OPEN_POSX, timeTweenDoor).setEase(curveToOpenDoor);
            LeanTween.moveX(frontalLDoor, -FRONTAL_DOOR_OPEN_POSX, timeTweenDoor).setEase(curveToOpenDoor);

            // At 40% of the open tween, the behind-door content is swapped while the halves cover
            // the screen.
            yield return new WaitForSeconds(timeTweenDoor * 0.4f);

            if (faro == null)
            {
                BehindDoorsSetActive(true);
            }
            else
            {
                BehindDoorsSetActive(false);
                panelInsideFaro.transform.localScale = Vector3.zero;
            }

            LeanTween.moveY(frontalRDoor, goUpwards == null || goUpwards == true ? FRONTAL_DOOR_UP_POSY : FRONTAL_DOOR_DOWN_POSY,
                timeTweenDoor * 0.2f).setEase(curveYmovement);
            LeanTween.moveY(frontalLDoor, goUpwards == null || goUpwards == true ? FRONTAL_DOOR_UP_POSY : FRONTAL_DOOR_DOWN_POSY,
                timeTweenDoor * 0.2f).setEase(curveYmovement);

            // Real-time wait, so it runs even when Time.timeScale is zero, unlike the earlier
            // waits.
            yield return new WaitForSecondsRealtime(timeTweenDoor * 0.6f);

            if (faro != null)
            {
                faro.CloseLighthouse();
                frontalLDoor.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Entry sequence: closes the halves, reveals panelInsideFaro under them, lifts them, then
        /// slides them to the final position.
        /// </summary>
        public IEnumerator MoveFrontalDoors(float timeToStart)
        {
            panelInsideFaro.localScale = Vector3.zero;
            yield return new WaitForSeconds(timeToStart);

            frontalLDoor.transform.parent.gameObject.SetActive(true);

            frontalRDoor.localPosition = new Vector3(FRONTAL_DOOR_CLOSED_POSX, FRONTAL_DOOR_DOWN_POSY, frontalRDoor.localPosition.z);
            frontalLDoor.localPosition = new Vector3(-FRONTAL_DOOR_CLOSED_POSX, FRONTAL_DOOR_DOWN_POSY, frontalLDoor.localPosition.z);

            LeanTween.moveX(frontalRDoor, FRONTAL_DOOR_OPEN_POSX, timeTweenDoor).setEase(curveToOpenDoor);
            LeanTween.moveX(frontalLDoor, -FRONTAL_DOOR_OPEN_POSX, timeTweenDoor).setEase(curveToOpenDoor);

            yield return new WaitForSeconds(timeTweenDoor * 0.4f);

            panelInsideFaro.transform.localScale = Vector3.one;

            LeanTween.moveY(frontalRDoor, FRONTAL_DOOR_UP_POSY, timeTweenDoor * 0.2f).setEase(curveYmovement);
            LeanTween.moveY(frontalLDoor, FRONTAL_DOOR_UP_POSY, timeTweenDoor * 0.2f).setEase(curveYmovement);

            yield return new WaitForSeconds(timeTweenDoor * 0.55f);

            FrontalDoorsEndPosition();
        }

        #endregion Frontal Doors

        private IEnumerator MooveDoorsGeneral(GameObject doorTuUnactive)
        {
            yield return new WaitForSeconds(timeTweenDoor * 0.7f);

            // The transparent placeholder takes the picked door's sibling slot and size, then is
            // destroyed after timeTweenDown.
            GameObject newObj = new GameObject();

            Image okDoor = newObj.AddComponent<Image>();
            okDoor.color = Vector4.zero;
            newObj.SetActive(false);

            newObj.transform.SetParent(doorTuUnactive.transform.parent, true);

            newObj.transform.SetSiblingIndex(doorTuUnactive.transform.GetSiblingIndex());

            newObj.GetComponent<RectTransform>().localScale = Vector3.one;
            newObj.GetComponent<RectTransform>().sizeDelta = doorTuUnactive.GetComponent<RectTransform>().sizeDelta;

            newObj.SetActive(true);

            okDoor.rectTransform.localScale = Vector3.zero;


            // Detached to the scene root rather than destroyed, so listDoors still holds it for
            // ReturnDoors.
            doorTuUnactive.transform.SetParent(null);

            bloocker.gameObject.SetActive(false);

            counterQuestion++;

            // After four picks the doors come back and the count restarts.
            if (counterQuestion == 4)
            {
                StartCoroutine(ReturnDoors(doors));
                counterQuestion = 0;
            }

            yield return new WaitForSeconds(timeTweenDown);

            Destroy(newObj);
        }

        private IEnumerator ReturnDoors(RectTransform doors)
        {
            // Counts finished questions. The first call sends row 0, the second sends row 1, and
            // the clamp keeps lvl from going below zero.
            questionsLoaded++;

            if (questionsLoaded > 0)
            {
                int lvl = Mathf.Clamp(questionsLoaded - 1, 0, allAnswers.Count);
                AnswersToJsonFormat(allAnswers[lvl], lvl);
            }
            else allAnswers = new List<List<int>>();

            // Only the first finish loads another question, always Pquestions[1]. Later finishes
            // show the panel and close the frontal doors instead.
            if (questionsLoaded < 2)
            {
                FillQuestion(Pquestions[1]);

                // Waits briefly after refilling the labels, then puts every door back under the
                // group at full scale.
                yield return new WaitForSeconds(0.1f);
                for (int i = 0; i < listDoors.Count; i++)
                {
                    listDoors[i].SetParent(doors);
                    listDoors[i].localScale = Vector3.one;
                }
            }
            else
            {
                panelInsideFaro.localScale = Vector3.one;
                Invoke("FrontalDoorsEndPosition", timeTweenDoor * 0.55f);
            }
        }

        #region ActivatePanel

        public void SetActiveInsideFaroButtons(GameObject faro)
        {
            // Hides the behind content at once. MoveFrontalDoors with a null panel shows it again
            // at 40% of the tween.
            BehindDoorsSetActive(false);
            frontalRDoor.transform.parent.gameObject.SetActive(true);
            StartCoroutine(MoveFrontalDoors(0.0f, null));
        }

        public void BehindDoorsSetActive(bool setActive)
        {
            // 1 gives an opaque white background and 0 gives a fully transparent one.
            int i = setActive ? 1 : 0;

            foreach (Transform children in transform)
            {
                // Children tagged "Inside Faro" or "Block" keep their state.
                if (!children.CompareTag("Inside Faro") && !children.CompareTag("Block")) children.gameObject.SetActive(setActive);
            }

            backGround.color = Vector4.one * i;
        }

        public void FrontalDoorsSetActive(bool setActive)
        {
            frontalRDoor.transform.parent.gameObject.SetActive(setActive);
        }

        public void FrontalDoorsEndPosition()
        {
            // Snaps both halves to CLOSED X while keeping the left half's current Y, then eases
            // them to FINAL over timeTweenDown.
            frontalRDoor.localPosition = new Vector3(FRONTAL_DOOR_CLOSED_POSX, frontalLDoor.localPosition.y, frontalRDoor.localPosition.z);
            frontalLDoor.localPosition = new Vector3(-FRONTAL_DOOR_CLOSED_POSX, frontalLDoor.localPosition.y, frontalLDoor.localPosition.z);

            LeanTween.moveX(frontalRDoor, FRONTAL_DOOR_FINAL_POSX, timeTweenDown);
            LeanTween.moveX(frontalLDoor, -FRONTAL_DOOR_FINAL_POSX, timeTweenDown);
        }

        #endregion ActivatePanel

        #region Custom Methods
        void StoreAnswer(GameObject door)
        {
            // The first pick of a question adds its row and resets value to 3. Picks then score 3,
            // 2, 1 and 0 in order, so the first door picked ranks highest.
            if (allAnswers.Count < questionsLoaded + 1)
            {
                allAnswers.Add(new List<int>() { 0, 0, 0, 0 });
                value = 3;
            }

            for (int i = 0; i < listDoors.Count; i++)
            {
                if (door.Equals(listDoors[i].gameObject))
                {
                    allAnswers[questionsLoaded][i] = value;
                    value--;
                    return;
                }
            }
        }

        /// <summary>
        /// Next rank to hand out; shared across calls to StoreAnswer.
        /// </summary>
        int value;

        public void AnswersToJsonFormat(List<int> answers, int questionIndex)
        {
            int questionID = _QuestionsIDs[questionIndex];

            // For answers [3,2,1,0] and ID 17 this builds {"id":"17", "answers":[4, 3, 2, 1]}. The
            // ID goes out as a quoted string, and each rank is shifted up by one.
            string json = "{"
                        + "\"id\":" + "\"" + questionID + "\""
                        + ", \"answers\":[";

            for (int i = 0; i < answers.Count; i++)
            {
                if (i != 0) json += ", ";
                json += (answers[i] + 1);
            }

            json += "]}";

            Send(json, questionID);
        }

        void Send(string data, int id)
        {
            // Answers are posted only when the Configuration resource is set to web saving;
            // otherwise nothing is sent.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                var headers = new System.Net.WebHeaderCollection
                {
                    "access-token:" + LogConfiguration.instance.Ptoken
                };

                Rest._Instance.POST("answers", data, (obj) =>
                {
                    Debug.Log("Save Answer " + id + ": 200");
                    // The question counter only advances after the POST succeeds.
                    QuestionCounter.instance.Add();

                }, (obj) =>
                {
                    Debug.Log("Save Answer Error: " + (string)obj);
                    ErrorReceiver.ViewError((string)obj);
                }, headers, 5, true);
            }
        }

        #endregion Custom Methods

    }
}
