using System;
using UnityEngine;

/// <summary>
/// Countdown module. The ticking itself runs in TimerPanel, which subscribes to OnTimerExecuted.
/// </summary>
[Serializable]
public class TimerModule : MinigameUIModule
{
    [SerializeField] TimerPanel panel;
    //The text in the panel displays the ticks and the countDown
    [SerializeField] float secondsBetweenTicks;

    [SerializeField] int ticksCount;

    [SerializeField] string unitOfMesurement;
    int currentTicksCount;
    
    public Action<TimerModule> OnTimerPaused;
    public TimerModuleAction OnTimerExecuted;
    
    #region data
    public TimerPanel _Panel { get => panel; set => panel = value; }
    public int _CurrentTicksCount { get => currentTicksCount; set => currentTicksCount = value; }
    public int _InitialTicksCount { get => ticksCount; set => ticksCount = value; }
    public string _UnitOfMeasurement => unitOfMesurement;
    /// <summary>
    /// Total countdown length in seconds. For example, 3 ticks × 1 s gives 3 s.
    /// </summary>
    public float _Duration => ticksCount * secondsBetweenTicks;
    #endregion
    
    public override void SetUp(MinigameUIManager uiManager)
    {
        //Sets up panel(Gets time text component that will display the timer, le pasa la referencia de los pasos
        //entre ticks y las cantidad de ticks iniciales

        panel.SetUp(this);

        //Sets the text of the panel
        panel.SetTicks(ticksCount, unitOfMesurement);
    }

    public TimerModule(string moduleName, TimerModule serializedData) : base(moduleName)
    {
        this.panel = serializedData.panel;
        this.ticksCount = serializedData.ticksCount;
        this.secondsBetweenTicks = serializedData.secondsBetweenTicks;
        this.unitOfMesurement = serializedData.unitOfMesurement;
    }
    
    public override void Execute()
    {
        panel.gameObject.SetActive(true);
        
        OnTimerExecuted?.Invoke(ticksCount, secondsBetweenTicks, unitOfMesurement, null);
    }

    public override void Execute(string specialID)
    {
        // A number replaces the configured count; "True" and "False" leave it as it is.
        if(int.TryParse(specialID, out int ticks))
        {
            ticksCount = ticks;
            panel.gameObject.SetActive(true);
        
            OnTimerExecuted?.Invoke(ticksCount, secondsBetweenTicks, unitOfMesurement, null);
        }
        else if(specialID == false.ToString())
        {
            OnTimerPaused?.Invoke(this);
        }
        else if(specialID == true.ToString())
        {
            // Resumes from the ticks left at pause time. If none were recorded, it starts from the
            // full count.
            OnTimerExecuted?.Invoke(currentTicksCount != 0 ? currentTicksCount : ticksCount, secondsBetweenTicks, unitOfMesurement, null);
        }
    }
    
    public override void Execute(Action exitFunction)
    {
        panel.gameObject.SetActive(true);

        OnTimerExecuted?.Invoke(ticksCount, secondsBetweenTicks, unitOfMesurement, exitFunction);
    }

}
