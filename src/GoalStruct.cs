/*
 * Serializable data for one goal's target, progress and money reward, exposed through plain
 * get/set properties that do no validation.
 */
using UnityEngine;
using Newtonsoft.Json;
using Attributes;

[System.Serializable]
public class GoalStruct
{
    /// <summary>
    /// The accepted flag and the slider minimum are serialized but hidden, so they can't be edited
    /// in the Inspector and change only through their properties.
    /// </summary>
    [HideInInspector]
    [SerializeField] bool isAceptedReward;
    [SerializeField] int goalValue;
    [SerializeField] int moneyValue;
    [SerializeField] int actualValue;
    /// <summary>
    /// TextArea shows the description as a multi-line box in the Inspector.
    /// </summary>
    [TextArea]
    [SerializeField] string description;
    [HideInInspector]
    [SerializeField] int minValueSlider;

    #region Properties
    public int _GoalValue
    {
        get => goalValue;
        set => goalValue = value;
    }
    public int _ActualValue
    {
        get => actualValue;
        set => actualValue = value;
    }
    public int _MoneyValue
    {
        get => moneyValue;
        set => moneyValue = value;
    }
    public string _Description
    {
        get => description;
        set => description = value;
    }
    public int _MinValueSlider
    {
        get => minValueSlider;
        set => minValueSlider = value;
    }
    public bool _IsAceptedReward
    {
        get => isAceptedReward;
        set => isAceptedReward = value;
    }
    #endregion
}
