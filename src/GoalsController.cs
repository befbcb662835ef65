/*
 * Feeds progress counters from GameData into the goal containers held by GoalsManagerUI and
 * decides when a claim button appears. Other gameplay code bumps counters through the static
 * ModifieGoalsValues, which also raises OnActualiceGoal. When the goal panel opens,
 * UpdateGoalValues copies each counter into every stage of its matching container, and
 * CheckCompleteGoal compares it with the current stage's target. A claim pays the stage's money
 * through Money.Pinstance.TrySave, moves the stage forward or marks the goal finished in both the
 * shown and the saved copy, saves GameData, and then animates the label.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;
using UnityEngine.UI;
using City;

public class GoalsController : MonoBehaviour
{
    GoalsManagerUI goalManagerUI;

    UIManager uiManager;

    /// <summary>
    /// Easing curve for the award-icon pulse played after a claim.
    /// </summary>
    [SerializeField] AnimationCurve animationCurve;

    /// <summary>
    /// Static hook fired by ModifieGoalsValues. GoalsManagerUI assigns it in Awake, replacing any
    /// earlier handler, to show its hint image.
    /// </summary>
    public static Action OnActualiceGoal;
   
    void Awake()
    {
        //Funelada, no utilizar GameData.Current._UIManager por que el gamedata se resetea cuando se cuelga la escena, pero el UI Manager existe en la escena.
        uiManager = GameObject.FindGameObjectWithTag("Canvas City").GetComponent<UIManager>();
        
    }

    /// <summary>
    /// Registers the two callbacks GoalsManagerUI raises. Values are refreshed before labels are
    /// redrawn, because ActualiceLabels reads the _ActualValue and _Stage that UpdateGoalValues
    /// sets.
    /// </summary>
    void Start()
    {
        goalManagerUI = transform.GetComponent<GoalsManagerUI>();

        goalManagerUI.OnOpenGoal = () =>
        {
            UpdateGoalValues();
            goalManagerUI.ActualiceLabels();
        };

        goalManagerUI.OnAceptReward = (GoalContainerStruct, LabelGoal, GoalContainerStructGameData) =>
        {
            // The claim button is swapped off before the save runs, so it cannot be pressed twice
            // while waiting.
            LabelGoal._ButtonOff.gameObject.SetActive(true);
            LabelGoal._ButtonOn.gameObject.SetActive(false);
            AceptRearwd(GoalContainerStruct, LabelGoal, GoalContainerStructGameData, () =>
            {
                StartCoroutine(ActiveParticlesMedals(LabelGoal));
                // Scales the icon to 1.5 and back to 1 over 0.25 s each, using unscaled time so
                // the pulse plays even if timeScale is 0.
                LabelGoal._AwardIcon.rectTransform.LeanScale(new Vector3(1.5f, 1.5f, 1.5f), 0.25f).setEase(animationCurve).setIgnoreTimeScale(true).setOnComplete(() =>
                {
                    LabelGoal._AwardIcon.rectTransform.LeanScale(Vector3.one, 0.25f).setEase(animationCurve).setIgnoreTimeScale(true);
                });
                goalManagerUI.ResetButtons(LabelGoal);
                UpdateGoalValues();
                goalManagerUI.ActualiceLabels();
            });
        };
    }

    /// <summary>
    /// Plays the medal particles for one real-time second, unaffected by timeScale.
    /// </summary>
    IEnumerator ActiveParticlesMedals(LabelGoal lblGoal)
    {
       

        lblGoal._ParticlesMedals.Play();

        yield return new WaitForSecondsRealtime(1);

        lblGoal._ParticlesMedals.Stop();
    }

    //Actualizamos los valores atravez de un llamado externo con la clave y el valor a avanzar.
    public static void ModifieGoalsValues(string key, int valueToPlus)
    {

        //Action para notificar que se han modificado los valores de las metas.
        OnActualiceGoal?.Invoke();


        // Unknown keys are ignored. The "_UnlockedLighthouses" key adds to _LighthousesData. The
        // event above fires before the counter changes.
        switch (key)
        {
            case "_AnsweredQuestions":
                GameData.Current._AnsweredQuestions += valueToPlus;
                break;
            case "_UnlockedLighthouses":
                GameData.Current._LighthousesData += valueToPlus;
                break;
            case "_DefeatedDevourers":
                GameData.Current._DefeatedDevourers += valueToPlus;
                break;
            case "_TotalConductionKilometers":
                GameData.Current._TotalConductionKilometers += valueToPlus;
                break;
            case "_TotalBoxexStacked":
                GameData.Current._TotalBoxexStacked += valueToPlus;
                break;
            case "_TotalBuildingsPassed":
                GameData.Current._TotalBuildingsPassed += valueToPlus;
                break;
            case "_TravelTimes":
                GameData.Current._TravelTimes += valueToPlus;
                break;
            case "_ConductionTimesPlayed":
                GameData.Current._ConductionTimesPlayed += valueToPlus;
                break;
            case "_TowerBloxTimesPlayed":
                GameData.Current._TowerBloxTimesPlayed += valueToPlus;
                break;
            case "_UrbanKeeperTimesPlayed":
                GameData.Current._UrbanKeeperTimesPlayed += valueToPlus;
                break;
        }
    }

    //Le entrega los valores actuales desde GameData
    public void UpdateGoalValues()
    {
        // Each container is matched by its ETypeGoal to one GameData value. Boolean flags become 1
        // or 0, so a one-stage goal with target 1 completes once the flag is set. The conduction,
        // tower and urban-keeper distance goals read the _Max* best values, which
        // ModifieGoalsValues does not change. Types with no case keep their old values.
        for (int i = 0; i < goalManagerUI._GoalContainerStructs.Length; i++)
        {
            switch (goalManagerUI._GoalContainerStructs[i]._ETypeGoal)
            {
                case ETypeGoal.LightHouses:
                    ChangeValues(i, GameData.Current._LighthousesData);
                    break;
                case ETypeGoal.Devourers:
                    ChangeValues(i, GameData.Current._DefeatedDevourers);
                    break;
                case ETypeGoal.Questions:
                    ChangeValues(i, GameData.Current._AnsweredQuestions);
                    break;
                case ETypeGoal.Tutorial:
                    ChangeValues(i, GameData.Current._Tutorial == true ? 1 : 0);
                    break;
                case ETypeGoal.ConductionMeters:
                    ChangeValues(i, GameData.Current._MaxConductionKilometers);
                    break;
                case ETypeGoal.TowerBloxBoxes:
                    ChangeValues(i, GameData.Current._MaxBoxesStacked);
                    break;
                case ETypeGoal.UrbanKeeperBuildings:
                    ChangeValues(i, GameData.Current._MaxBuildingsPassed);
                    break;
                case ETypeGoal.TravelPoints:
                    ChangeValues(i, GameData.Current._TravelTimes);
                    break;
                case ETypeGoal.Personalization:
                    ChangeValues(i, GameData.Current.personalizationEnded == true ? 1 : 0);
                    break;
                case ETypeGoal.Crafting:
                    ChangeValues(i, GameData.Current._CraftingUsed == true ? 1 : 0);
                    break;
                case ETypeGoal.ConductionPlayedTimes:
                    ChangeValues(i, GameData.Current._ConductionTimesPlayed);
                    break;
                case ETypeGoal.TowerBloxBoxesPlayedTimes:
                    ChangeValues(i, GameData.Current._TowerBloxTimesPlayed);
                    break;
                case ETypeGoal.UrbanKeeperPlayedTimes:
                    ChangeValues(i, GameData.Current._UrbanKeeperTimesPlayed);
                    break;
                case ETypeGoal.FirstTimeLighthouseTop:
                    ChangeValues(i, GameData.Current._FirstTimeLighthouseTop == true ? 1 : 0);
                    break;
            }
        }
    }
    
    //Funcion que se encarga de realizar el cambio en las variables del tipo de logro.
    void ChangeValues(int index, int valueToChange)
    {
        // Every stage in the container gets the same current value, so whichever stage is current
        // shows the same progress.
        for (int j = 0; j < goalManagerUI._GoalContainerStructs[index]._MyGoal.Length; j++)
        {
            goalManagerUI._GoalContainerStructs[index]._MyGoal[j]._ActualValue = valueToChange;
        }

        CheckCompleteGoal(index);
    }
    
    //Revisamos si el logro se ha completado.
    void CheckCompleteGoal(int index)
    {
        // Because all stages hold the same value, each pass compares it to the current stage's
        // _GoalValue. SetReawardLabel may therefore run once per stage, but it clears old
        // listeners each time. Container i is paired with label i and saved achievement i, so the
        // three lists must share ordering.
        for (int h = 0; h < goalManagerUI._GoalContainerStructs[index]._MyGoal.Length; h++)
        {
            if (goalManagerUI._GoalContainerStructs[index]._MyGoal[h]._ActualValue >= CurrentGoalStage(goalManagerUI._GoalContainerStructs[index])._GoalValue)
            {
                goalManagerUI.SetReawardLabel(goalManagerUI._MyLabelGoals[index], goalManagerUI._GoalContainerStructs[index], GameData.Current._Achivements[index]);
                
            }
        }
    }

    //Funcion que nos entrega el GoalStruct actual
    GoalStruct CurrentGoalStage(GoalContainerStruct goalContainerStruct)
    {
        // Returns _MyGoal[_Stage] when _Stage is a valid index, otherwise null. With three stages,
        // _Stage 1 gives the second entry and _Stage 3 gives null.
        GoalStruct goalStruct = null;

        for (int i = 0; i < goalContainerStruct._MyGoal.Length; i++)
        {
            if (goalContainerStruct._Stage == i)
            {
                goalStruct = goalContainerStruct._MyGoal[i];
                return goalStruct;
            }
        }
        return goalStruct;
    }

    void AceptRearwd(GoalContainerStruct goalContainerStruct, LabelGoal labelGoal, GoalContainerStruct goalContainerStructGameData, Action onSuccess)
    {
        // The stage's _MoneyValue is handed to TrySave, and everything below runs inside its
        // callback.
        Money.Pinstance.TrySave(CurrentGoalStage(goalContainerStruct)._MoneyValue, () =>
        {
        CurrentGoalStage(goalContainerStruct)._IsAceptedReward = true;

            //si el Stage es menor que el total de stages y goal stage ha sido aceptado entonces el stage aumenta
            if (goalContainerStruct._Stage < goalContainerStruct._MyGoal.Length - 1 && goalContainerStruct._FinalStageCompleted == false)
            {
                if (CurrentGoalStage(goalContainerStruct)._IsAceptedReward == true)
                {
                    goalContainerStruct._Stage++;
                    goalContainerStructGameData._Stage = goalContainerStruct._Stage;
                }
            }
            else if (goalContainerStruct._FinalStageCompleted == false)
            {
                goalManagerUI.SetFinishLabel(labelGoal);
                goalContainerStruct._FinalStageCompleted = true;
                goalContainerStructGameData._FinalStageCompleted = goalContainerStruct._FinalStageCompleted;
                goalManagerUI._GoalReward.ToggleObject(goalManagerUI._GoalReward._GoalRewardPanel, true);
            }
            // onSuccess, which holds the label animation and refresh, runs through GameData.Save.
            GameData.Save(onSuccess);
        });
    }
}
