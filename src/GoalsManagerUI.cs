/*
 * Builds and refreshes the goal panel's label cards from the goal containers set in the inspector.
 * OpenGoal creates one LabelGoal per container, syncs each container's stage and finished flag
 * with GameData.Current._Achivements by index, and then raises OnOpenGoal so GoalsController can
 * fill in progress. ActualiceLabels then writes each card from its current stage. Claim buttons
 * are wired by SetReawardLabel and forwarded through OnAceptReward to GoalsController, which calls
 * back into SetFinishLabel and ResetButtons.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using City;
using UnityEngine.Events;
using System;


public class GoalsManagerUI : MonoBehaviour
{
    [Attributes.Foldout("Label Goals Construction")]
    [SerializeField] GameObject prefabLabelGoal;
    [Attributes.Foldout("Label Goals Construction")]
    [SerializeField] GoalContainerStruct[] goalContainerStructs;
    public GoalContainerStruct[] _GoalContainerStructs { get { return goalContainerStructs; } set { goalContainerStructs = value; } }

    /// <summary>
    /// Cards are kept in the same order as goalContainerStructs, and the other classes rely on that
    /// index pairing.
    /// </summary>
    List<LabelGoal> myLabelGoals = new List<LabelGoal>();

    public List<LabelGoal> _MyLabelGoals { get { return myLabelGoals; } set { myLabelGoals = value; } }

    [Attributes.Foldout("Goal Reward")]
    [SerializeField] GoalReward goalReward;
    
    public GoalReward _GoalReward { get { return goalReward; } set { goalReward = value; } }

    /// <summary>
    /// Optional hint image shown whenever goal counters change, and hidden again through
    /// UnactiveHowIndicator.
    /// </summary>
    [Attributes.Foldout("How information")]
    [SerializeField] GameObject howImage;
    //EventsContainer
    public Action OnOpenGoal;
    public Action<GoalContainerStruct, LabelGoal, GoalContainerStruct> OnAceptReward;
    

    Transform parentLogros;

    GoalsController goalController;

    public GoalsController _GoalController { get { return goalController; } }

    private void Awake()
    {
        
        goalController = transform.GetComponent<GoalsController>();
        // Plain assignment, so this instance becomes the only handler of the static event.
        GoalsController.OnActualiceGoal = () => ActiveHowIndicator();

        Asserts();
    }

    void Asserts()
    {
       
        // parentLogros is the parent under which CreateGoals instantiates the cards.
        parentLogros = TransformUtils.Q<Transform>(transform, "Content");
    }

    //Este metodo se llamara cuando el usuario abra esta ventana de UI
    public void OpenGoal()
    {
        //Creamos las Cards de las metas, Goal Labels
        CreateGoals();

        //Vinculamos las variables con la data
        LinkWithGameData();

        //sumamos los valores
        OnOpenGoal?.Invoke();
    }

    //Claim button se activa cuando un objetivo es completado.
    public void ClaimRewardButton(GoalContainerStruct goalContainerStruct, LabelGoal labelGoal, GoalContainerStruct goalContainerGameData)
    {
        OnAceptReward?.Invoke(goalContainerStruct, labelGoal, goalContainerGameData);
    }
    
    //Funcion para crear metas
    void CreateGoals()
    {
        // Cards are built only on the first open, so reopening the panel reuses them instead of
        // duplicating.
        if (myLabelGoals.Count <= 0)
        {
            for (int i = 0; i < goalContainerStructs.Length; i++)
            {
                myLabelGoals.Add(Instantiate(prefabLabelGoal, Vector3.zero, Quaternion.identity, parentLogros).GetComponent<LabelGoal>());
            }
        }
    }

    //Funcion para vincular los valores con GameData
    void LinkWithGameData()
    {
        // On first use the inspector containers seed the saved achievements list, so stages start
        // at their configured values. Later opens copy saved stage and finished flags back by
        // index, which needs at least as many saved entries as containers.
        if (GameData.Current._Achivements.Count <= 0)
        {
            for (int i = 0; i < goalContainerStructs.Length; i++)
            {
                GameData.Current._Achivements.Add(goalContainerStructs[i]);
                goalContainerStructs[i]._Stage = GameData.Current._Achivements[i]._Stage;
                goalContainerStructs[i]._FinalStageCompleted = GameData.Current._Achivements[i]._FinalStageCompleted;
            }
        }
        else
        {
            for (int i = 0; i < goalContainerStructs.Length; i++)
            {

                goalContainerStructs[i]._Stage = GameData.Current._Achivements[i]._Stage;
                goalContainerStructs[i]._FinalStageCompleted = GameData.Current._Achivements[i]._FinalStageCompleted;
            }
        }
        // Logs the saved achievements count.
        print(GameData.Current._Achivements.Count);
    }

    //Acutaliza los labels solo cuando se llama a un modulo
    public void ActualiceLabels()
    {
        // Stages 0 to 3 each map to the same SetUpLabel call. Any other stage value leaves the
        // card untouched.
        for (int i = 0; i < goalContainerStructs.Length; i++)
        {
            switch (goalContainerStructs[i]._Stage)
            {
                case 0:
                    SetUpLabel(0, i);
                    break;
                case 1:
                    SetUpLabel(1, i);
                    break;
                case 2:
                    SetUpLabel(2, i);
                    break;
                case 3:
                    SetUpLabel(3, i);
                    break;
            }
        }
    }

    //Este es llamado al principio cuando actualizamos los valores y actualiza los Label Cards.
    void SetUpLabel(int Stage, int index)
    {
        // Every field comes from the current stage's GoalStruct. The slider spans _MinValueSlider
        // to _GoalValue, and the value shows _ActualValue.
        myLabelGoals[index]._TextDescription.text = goalContainerStructs[index]._MyGoal[Stage]._Description;
        myLabelGoals[index]._TextCoins.text = "x" + goalContainerStructs[index]._MyGoal[Stage]._MoneyValue.ToString();
        myLabelGoals[index]._SliderFillGoal.maxValue = goalContainerStructs[index]._MyGoal[Stage]._GoalValue;
        myLabelGoals[index]._SliderFillGoal.minValue = goalContainerStructs[index]._MyGoal[Stage]._MinValueSlider;
        myLabelGoals[index]._TextGoalValue.text = goalContainerStructs[index]._MyGoal[Stage]._GoalValue.ToString();
        myLabelGoals[index]._SliderFillGoal.value = goalContainerStructs[index]._MyGoal[Stage]._ActualValue;
        myLabelGoals[index]._TextProgres.text = goalContainerStructs[index]._MyGoal[Stage]._ActualValue.ToString();
        // Single-stage goals keep their prefab icon. Multi-stage goals use sprite index 3 once
        // finished, otherwise the sprite matching the stage, so stage 1 shows
        // AwardIconsSprites[1]. This needs at least four sprites.
        if (goalContainerStructs[index]._MyGoal.Length > 1)
        {
            if (myLabelGoals[index]._ImgFinishGoal.gameObject.activeSelf)
            {
                myLabelGoals[index]._AwardIcon.sprite = myLabelGoals[index].AwardIconsSprites[3];
            }
            else
            {
                myLabelGoals[index]._AwardIcon.sprite = myLabelGoals[index].AwardIconsSprites[Stage];
            }
        }
    }
    
    //Funcion que se llama para Mostrar el botón de Reclamar recompensa.
    public void SetReawardLabel(LabelGoal lblGoal, GoalContainerStruct goalContainerStruct, GoalContainerStruct goalContainerGameData)
    {
        // For an unfinished goal, the claim button is shown. Its listeners are cleared first so
        // repeated checks leave a single listener bound to this container.
        if (!goalContainerStruct._FinalStageCompleted)
        {
            lblGoal._ButtonOff.gameObject.SetActive(false);
            lblGoal._ButtonOn.gameObject.SetActive(true);
            lblGoal._ButtonOn.GetComponent<Button>().onClick.RemoveAllListeners();
            lblGoal._ButtonOn.GetComponent<Button>().onClick.AddListener(() => ClaimRewardButton(goalContainerStruct, lblGoal, goalContainerGameData));

        }
        else
        {
            SetFinishLabel(lblGoal);
        }
    }

    //Cambiamos el estado en el Label Cards cuando se finaliza la meta.
    public void SetFinishLabel(LabelGoal lblGoal)
    {
        lblGoal._ButtonOn.gameObject.SetActive(false);
        lblGoal._ButtonOff.gameObject.SetActive(true);
        lblGoal._ImgFinishGoal.gameObject.SetActive(true);
        //Cambia el icono de recompensa por trofeo
        lblGoal._AwardIcon.sprite = lblGoal.AwardIconsSprites[3];
    }

    //Base del boton "reclamar logro"
    public void ResetButtons(LabelGoal lblGoal)
    {
        lblGoal._ButtonOn.gameObject.SetActive(false);
        lblGoal._ButtonOff.gameObject.SetActive(true);

    }

    /// <summary>
    /// Both indicator methods skip the toggle when no hint image is assigned.
    /// </summary>
    void ActiveHowIndicator()
    {
        if (howImage != null)
        {
            howImage.SetActive(true);
        }
    }

    public void UnactiveHowIndicator()
    {
        if (howImage != null)
        {
            howImage.SetActive(false);
        }
    }


}
