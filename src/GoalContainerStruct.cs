/*
 * Serializable container for one goal type, with its current stage, a final-stage completion flag
 * and an array of GoalStruct entries. All of these are read and written through plain properties
 * with no checks.
 */
using UnityEngine;
using Newtonsoft.Json;
using Attributes;

[System.Serializable]
public class GoalContainerStruct
{
    /// <summary>
    /// Hidden from the Inspector and filled by ChangeInspectorName with the goal type, because
    /// Unity labels serialized array elements by their first string field.
    /// </summary>
    [HideInInspector]
    [SerializeField] string name;
    [SerializeField] ETypeGoal eTypeGoal;
    [SerializeField] bool finalStageCompleted;
    [SerializeField] int stage;
    [SerializeField] GoalStruct[] myGoal;

    #region Properties
    public int _Stage
    {
        get => stage;
        set => stage = value;
    }
    public GoalStruct[] _MyGoal
    {
        get => myGoal;
        set => myGoal = value;
    }
    public ETypeGoal _ETypeGoal
    {
        get => eTypeGoal;
        set => eTypeGoal = value;
    }
    public bool _FinalStageCompleted
    {
        get => finalStageCompleted;
        set => finalStageCompleted = value;
    }
    #endregion

    public void ChangeInspectorName()
    {
        name = eTypeGoal.ToString();
    }
}
