/*
 * Pause menu selection: clicking any listed button slides an indicator onto it, recolors its label
 * and then fires that entry's own onClick. The exit button opens the log-out flow. Awake wires
 * this up and starts with the fourth entry selected silently.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using TMPro;

namespace City
{
    public class PauseMenu : MonoBehaviour, IConsistencyDependant
    {
        [SerializeField] ExtraEventButton[] selectables;
        [SerializeField] UnityEngine.UI.Button exitButton;
        [SerializeField] Transform indicator;
        [SerializeField] Color selectedColor;
        [SerializeField] Color normalColor;
        GameObject currentSelected;
        private void Awake()
        {
            Init();
            ConsistencyCheck();
        }
        public void Init()
        {
            for (int i = 0; i < selectables.Length; i++)
            {
                // Copying into a local declared inside the loop body gives each lambda its own
                // entry; capturing i would leave every listener reading i after the loop ends.
                ExtraEventButton e = selectables[i];
                e.button.onClick.AddListener(() => MoveIndicator(e.button.transform));
            }
            // Index 3 requires at least four selectables; callEvent false highlights it without
            // invoking its event.
            MoveIndicator(selectables[3].button.transform, false);
            exitButton?.onClick.AddListener(Quit);
            
        }
        void MoveIndicator(Transform t, bool callEvent=true)
        {
            // Collapses the indicator vertically, moves it, then expands it, each step taking
            // 0.05s in unscaled time so it still animates when Time.timeScale is zero.
            indicator.LeanScale(new Vector3(1, 0, 1), .05f).setIgnoreTimeScale(true).setOnComplete(()=> 
            {
                indicator.position = t.position;
                indicator.LeanScale(Vector3.one, .05f).setIgnoreTimeScale(true).setOnComplete(() =>
                {
                    if (currentSelected != null)
                    {
                        currentSelected.GetComponentInChildren<TextMeshProUGUI>().color = normalColor;
                    }
                    currentSelected = t.gameObject;
                    // currentSelected was just set to t, so this matches the entry whose button
                    // sits on t itself.
                    if (callEvent) selectables.FirstOrDefault(x=>x.button==t.GetComponentInChildren<UnityEngine.UI.Button>() && currentSelected==x.button.gameObject)?.onClick?.Invoke();
                    t.GetComponentInChildren<TextMeshProUGUI>().color = selectedColor;
                });
            });
        }
        private void Quit()
        {
            ExitController.OpenLogOut();
        }
        public void ConsistencyCheck()
        {
        }
    }
}
