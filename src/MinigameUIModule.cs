/*
 * Defines the UI modules that a MinigameUIManager runs by name through three Execute forms: no
 * argument, a string id, or a callback. CounterModule adds to a running total and writes it, with
 * a unit, to its labels. InstructionsModule shows or hides an instructions panel and records
 * whether the player's first move has happened. Each concrete module has a constructor that copies
 * inspector data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public abstract class MinigameUIModule
{   
    [SerializeField]
    protected string moduleName;

    public abstract void Execute();

    public string _ModuleName => moduleName;

    protected MinigameUIModule(string moduleName)
    {
        this.moduleName = moduleName;
    }

    public abstract void Execute(string specialID);

    /// <summary>
    /// By default this does nothing and ignores the callback.
    /// </summary>
    public virtual void Execute(Action exitFunction)
    {

    }

    /// <summary>
    /// By default no reference to the manager is kept.
    /// </summary>
    public virtual void SetUp(MinigameUIManager uiManager)
    {

    }
}

[Serializable]
public class CounterModule : MinigameUIModule
{
    /// <summary>
    /// Step added by the argument-less and callback forms.
    /// </summary>
    [SerializeField] int countSume = 1;
    [SerializeField] int countTotal;
    [SerializeField] string unitOfMeasurement;
    [SerializeField] TextMeshProUGUI[] labels;

    public int _CountTotal => countTotal;

    public CounterModule(string moduleName, CounterModule serializedData) : base(moduleName)
    {
        this.countSume = serializedData.countSume;
        this.countTotal = serializedData.countTotal;
        this.unitOfMeasurement = serializedData.unitOfMeasurement;
        // The labels array is shared with serializedData, not copied.
        this.labels = serializedData.labels;
    }

    public override void Execute()
    {
        countTotal += countSume;
        for (int i = 0; i < labels.Length; i++)
        {
            if(labels[i] != null)
            {
                labels[i].text = countTotal.ToString() + " " + unitOfMeasurement;
            }
        }
    }

    public override void Execute(string specialID)
    {
        int increase = 0;
        // For example, a total of 3, unit "m" and "5" gives "8 m". Negative text subtracts, and
        // non-numeric text logs a warning and leaves the total and labels unchanged.
        if(int.TryParse(specialID, out increase))
        {
            countTotal += increase;

            for (int i = 0; i < labels.Length; i++)
            {
                if(labels[i] != null)
                {
                    labels[i].text = countTotal.ToString() + " " + unitOfMeasurement;
                }
            }
        }
        else
        {
            Debug.LogWarning($"Can't parse {specialID}; it's an invalid counter value.");
        }
    }

    public override void Execute(Action countAction)
    {
        countTotal += countSume;
        for (int i = 0; i < labels.Length; i++)
        {
            if(labels[i] != null)
            {
                labels[i].text = countTotal.ToString() + " " + unitOfMeasurement;
            }
        }
        // The callback runs after the labels are updated.
        countAction?.Invoke();
    }
}

[Serializable]
public class InstructionsModule : MinigameUIModule
{
    [SerializeField] RectTransform panel;
    bool firstMoveMade;

    public RectTransform _Panel 
    { 
        get => panel;
        set => panel = value;
    }

    public bool _FirstMoveMade => firstMoveMade;

    public InstructionsModule(string moduleName, InstructionsModule serializedData) : base(moduleName)
    {
        this.firstMoveMade = false;
        this.panel = serializedData.panel;
    }

    public override void Execute()
    {
        firstMoveMade = true;
        panel.gameObject.SetActive(false);
    }

    public override void Execute(string specialID)
    {
        // Only "True", the text that the bool overload produces for true, reopens the panel;
        // "False" and any other id do nothing.
        if(specialID == true.ToString())
        {
            firstMoveMade = false;
            panel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Acts only on the first call after the panel was shown: it notifies the detector, then hides
    /// the panel. Later calls are ignored until Execute("True") resets the flag.
    /// </summary>
    public void ValidateUserInput(IFirstInputDetector firstInputDetector)
    {
        if(!_FirstMoveMade)
        {
            this.firstMoveMade = true;
            firstInputDetector.FirstInputDetected();
            this.Execute();
        }
    }
}
