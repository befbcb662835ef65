/*
 * Spends a ten-point budget on four dropdowns, each costing its selected index. A change clears
 * other dropdowns sharing that index, recomputes the points, refreshes the label and replays a
 * particle; zero points left plays the completed effect. OnCleanList resets all dropdowns and the
 * budget.
 */
using Attributes;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Personalization
{
    public class QuestionPersonalization : MonoBehaviour
    {
        [SerializeField] private ParticleSystem pointsParticle;
        [SerializeField] private ParticleSystem feedBackButtonCompleted;         
        [Title("Buttons to select")]
        [SerializeField] private TextMeshProUGUI numberPointstxt;
        /// <summary>
        /// Start and verify index entries 0 to 3, so at least four dropdowns must be assigned, each
        /// with a distinct GameObject name.
        /// </summary>
        [SerializeField] private TMP_Dropdown[] myArrayDrops;

        [SerializeField] private UIManager uiManager;

        public TMP_Dropdown[] _MyArrayDrops
        {
            get
            {
                return myArrayDrops;
            }
        }

        [SerializeField] private Color[] colors;
        private int points = 10;
        private void Awake()
        {
            numberPointstxt.text = points.ToString();
            uiManager.OnCleanList += CleanSelection;
        }

        private void OnDisable()
        {
            feedBackButtonCompleted.Stop();
        }
        private void Start()
        {
            // Each listener runs the same three steps; verify must come first so the points are
            // computed after duplicates are cleared.
            myArrayDrops[0].onValueChanged.AddListener((a) =>
            {
                verify(myArrayDrops[0]);
                dropDownAValueChanged(myArrayDrops[0], myArrayDrops[1], myArrayDrops[2], myArrayDrops[3]);
                ReloadUI();
            });
            myArrayDrops[1].onValueChanged.AddListener((a) =>
            {
                verify(myArrayDrops[1]);
                dropDownAValueChanged(myArrayDrops[0], myArrayDrops[1], myArrayDrops[2], myArrayDrops[3]);
                ReloadUI();
            });
            myArrayDrops[2].onValueChanged.AddListener((a) =>
            {
                verify(myArrayDrops[2]);
                dropDownAValueChanged(myArrayDrops[0], myArrayDrops[1], myArrayDrops[2], myArrayDrops[3]);
                ReloadUI();
            });
            myArrayDrops[3].onValueChanged.AddListener((a) =>
            {
                verify(myArrayDrops[3]);
                dropDownAValueChanged(myArrayDrops[0], myArrayDrops[1], myArrayDrops[2], myArrayDrops[3]);
                ReloadUI();
            });
        }


        void CleanSelection()
        {
            for (int i = 0; i < myArrayDrops.Length; i++)
            {
                myArrayDrops[i].value = 0;
            }

            points = 10;
        }

        void ReloadUI()
        {
            numberPointstxt.text = points.ToString();
            // Coroutines can't start on an inactive GameObject, so the particle is only replayed
            // while this object is active itself.
            if (gameObject.activeSelf)
                StartCoroutine(PointsParticleEffect());
        }

        IEnumerator PointsParticleEffect()
        {
            pointsParticle.Stop();
            pointsParticle.Play();
            // Waits in unscaled time for one full cycle; for example duration 2 and
            // simulationSpeed 0.5 give 4 real seconds.
            yield return new WaitForSecondsRealtime(pointsParticle.main.duration / pointsParticle.main.simulationSpeed);
            pointsParticle.Stop();
        }


        public void dropDownAValueChanged(TMP_Dropdown senderA, TMP_Dropdown senderB, TMP_Dropdown senderC, TMP_Dropdown senderD)
        {
            // Recomputed from scratch each time: indexes 4, 3, 2 and 1 give 10 - 10 = 0 and fire
            // the completed effect, while 4, 3, 0, 0 leave 3.
            points = 10;

            points -= senderA.value;
            points -= senderB.value;
            points -= senderC.value;
            points -= senderD.value;




            if (points == 0)
            {
                feedBackButtonCompleted.Stop();
                feedBackButtonCompleted.Play();
            }
            else feedBackButtonCompleted.Stop();
        }

        //Delete repeated selectors
        void verify(TMP_Dropdown actualDrop)
        {
            for (int i = 0; i < 4; i++)
            {
                // Dropdowns are told apart by name; setting another dropdown to 0 changes its
                // value and so can raise that dropdown's own listener in turn.
                if (actualDrop.name != myArrayDrops[i].name && actualDrop.value == myArrayDrops[i].value)
                {
                    myArrayDrops[i].value = 0;
                }
            }
        }


        /// <summary>
        /// Function to return the Color of the highest-rated of the four options
        /// </summary>
        public Color GetGreater()
        {
            for (int i = 0; i < myArrayDrops.Length; i++)
            {
                // Since verify keeps non-zero indexes unique, at most one dropdown holds 4; the
                // first match wins, and cyan means none does.
                if (myArrayDrops[i].value == 4)
                {
                    return colors[i];
                }
            }
            return Color.cyan;
        }
    }
}
