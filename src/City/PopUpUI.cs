/*
 * Hosts popups in one container on the UIManager's GameObject, driven by UIManager events. Showing
 * prunes older copies, places a new or reused object, lets the caller set it up through a callback
 * and scales the container in. Hiding scales it out, then parks reused objects or destroys
 * instantiated ones. popUpContents links each show to its later hide, and a separate action button
 * can be armed or cleared.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using CGTespy.UI;

namespace City
{
    [Serializable]
	public class PopUpUI : MonoBehaviour, IConsistencyDependant
    {
        [SerializeField] private RectTransform popUpContainer;
        [SerializeField] private float popUpAnimationTime;
        [SerializeField] private AnimationCurve popUpEase;
        [SerializeField] private AnimationCurve indicatorCurve;
        [SerializeField] private Button actionBtn;
        [SerializeField] private Transform indicatorGray;
        [SerializeField] private Transform indicatorYellow;
        public RectTransform PPopUpContainer => popUpContainer;
        private int initialPopUpContainerChild;
        private UIManager uiManager;
        private Tuple<bool, GameObject> popUpContents;
        private void Awake()
        {
            // Children present at Awake form the baseline that ShowPopUp compares against in the
            // two named scenes.
            initialPopUpContainerChild = PPopUpContainer.childCount;
            uiManager = transform.GetComponent<UIManager>();
            // Removing before adding keeps a single subscription for show and hide even if these
            // handlers were already attached.
            uiManager.OnShowPopUp -= ShowPopUp;
            uiManager.OnHidePopUp -= HidePopUp;
            uiManager.OnShowPopUp += ShowPopUp;
            uiManager.OnHidePopUp += HidePopUp;
            uiManager.OnScheduleActionActive += ScheduleAction;
            uiManager.OnClearAction += ClearAction;
        }
        void ShowPopUp(GameObject prefab, Vector2 customPivot, Vector2 anchorMin, Vector2 anchorMax, Action<GameObject> callback, bool useSamePrefab = false)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ulumina 1" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ulumina 2")
            {
                if (PPopUpContainer.childCount > initialPopUpContainerChild)
                {
                    // In those scenes, any child beyond the baseline triggers destruction of the
                    // child at index 1, so only one extra popup is kept.
                    Destroy(PPopUpContainer.GetChild(1).gameObject);
                }
            }
            else
            {
                int prefabCounter = 0;
                int childIndex = 0;
                for (int i = 0; i < PPopUpContainer.childCount; i++)
                {
                    // Matches by name, which works because instantiated copies are renamed to the
                    // prefab name below. Example with children Bg, A, A and prefab A: index 1 is
                    // the first match and index 2 the second, so index 1 is destroyed.
                    if (PPopUpContainer.GetChild(i).gameObject.name == prefab.name)
                    {
                        prefabCounter++;
                        if (prefabCounter == 2)
                        {
                            Destroy(PPopUpContainer.GetChild(childIndex).gameObject);
                            break;
                        }
                        childIndex = i;
                    }
                }
            }

            PPopUpContainer.localScale = Vector3.zero;

            RectTransformPresetApplyUtils.SetPivot(PPopUpContainer, customPivot);
            RectTransformPresetApplyUtils.SetAnchors(PPopUpContainer, anchorMin, anchorMax);
            GameObject obj = null;
            if (useSamePrefab)
            {
                // The passed object itself is reparented and reset rather than copied, so
                // HidePopUp has to keep it alive.
                obj = prefab;
                obj.transform.SetParent(PPopUpContainer);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
            }
            else
            {
                obj = Instantiate(prefab, PPopUpContainer);
                // Overrides the clone name Unity gives instances, so the duplicate scan above can
                // find it.
                obj.name = prefab.name;
            }
            // callback is invoked without a null check and before the grow tween, so the caller
            // fills the popup while the container is still at zero scale.
            callback.Invoke(obj);
            popUpContents = new Tuple<bool, GameObject>(useSamePrefab, obj);
            PPopUpContainer.LeanScale(Vector3.one, popUpAnimationTime).setEase(popUpEase);
        }

        void HidePopUp()
        {
            ClearAction();
            print("HidePopUp");
            // The local copy pins the popup shown at hide time, so a ShowPopUp during the
            // half-length close tween does not redirect the cleanup.
            Tuple<bool, GameObject> popUpContents = this.popUpContents;
            PPopUpContainer.LeanScale(Vector2.zero, popUpAnimationTime / 2f).setEase(popUpEase).setOnComplete(() => {
                //Si no se destruye cuando se cierra el panel se destruye
                if (PPopUpContainer != null)
                {
                    if (popUpContents.Item1 == true && popUpContents.Item2 != null)
                    {
                        if (popUpContents.Item2 != null)
                        {
                            // Reused objects leave the container for its parent and are sent to a
                            // very distant position instead of being destroyed.
                            popUpContents.Item2.transform.SetParent(PPopUpContainer.parent);
                            popUpContents.Item2.transform.position = Vector3.one * 1000000000000000000;
                        }
                        else
                            popUpContainer = null;
                    }
                    else
                        Destroy(popUpContents.Item2);
                }
            });

        }
        void ScheduleAction(UnityAction action)
        {
            // Clearing first keeps exactly one scheduled action on the button.
            actionBtn.onClick.RemoveAllListeners();
            actionBtn.onClick.AddListener(action);
            actionBtn.interactable = true;
            indicatorGray.gameObject.SetActive(false);
            indicatorYellow.gameObject.SetActive(true);
            actionBtn.transform.LeanScale(Vector2.one * 1.3f,0.2f).setEase(indicatorCurve);
            FModHandler.Play("event:/UserInteface/Focus");
        }
        void ClearAction()
        {
            actionBtn.onClick.RemoveAllListeners();
            actionBtn.transform.LeanScale(Vector3.one, .1f);
            actionBtn.interactable = false;
            actionBtn.transform.LeanScale(Vector3.one, 0.2f);
            indicatorGray.gameObject.SetActive(true);
            indicatorYellow.gameObject.SetActive(false);
        }

        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
