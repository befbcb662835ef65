/*
 * Shows a tick countdown for a TimerModule, which SetUp links by setting OnTimerExecuted to start
 * StartCount and adding PauseCount to OnTimerPaused. Each tick shrinks the label with a real-time
 * tween, plays a sound, waits and stores the remaining count on the module. At the end, the
 * coroutine plays an end sound, may hide the panel and invokes the exit callback. PauseCount stops
 * the count and freezes the label.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerPanel : MonoBehaviour 
{
    TextMeshProUGUI label;
    TimerModule module;

    int currentTicksCount;
    string unitOfMeasurement;
    bool isPaused = false;
    
    void Awake() 
    {
        if(label == null) 
        {      
            label = GetComponentInChildren<TextMeshProUGUI>();
        }
    }
    
    public void SetUp(TimerModule timerModule)
    {
        isPaused = false;
        this.module = timerModule;
        this.unitOfMeasurement = timerModule._UnitOfMeasurement;
        
        // Awake does not run while the object is inactive, so the label may still be missing here.
        if(label == null) 
        {      
            label = GetComponentInChildren<TextMeshProUGUI>();
        }

        // OnTimerExecuted is replaced on each call, while PauseCount is added to OnTimerPaused
        // each time.
        timerModule.OnTimerExecuted = (ticksCount, secondsBetweenTicks, unitOfMeasurement, exitMethod) => StartCoroutine(StartCount(ticksCount, secondsBetweenTicks, unitOfMeasurement, exitMethod));
        timerModule.OnTimerPaused += PauseCount;
    }

    [SerializeField] private float labelInitScale = 1f;
    [SerializeField] private bool hideAfterCountEnd = true;
    

    public IEnumerator StartCount(int ticksCount, float secondsBetweenTicks, string unitOfMeasurement, Action exitMethod = null)
    {
        this.currentTicksCount = ticksCount;
        gameObject.SetActive(true);

        while(ticksCount > 0 && !isPaused)
        {
            label.transform.localScale = Vector3.one * labelInitScale;
            SetTicks(ticksCount, unitOfMeasurement);
            LeanTween.scale(label.gameObject, Vector3.zero, secondsBetweenTicks).setIgnoreTimeScale(true);
            FModHandler.Play("event:/UserInteface/ContTick");
            yield return new WaitForSecondsRealtime(secondsBetweenTicks);
            // Storing the count on the module lets Execute("True") resume from it; 3 ticks of 1
            // second show 3, 2, 1 over about 3 seconds.
            currentTicksCount = --ticksCount;
            module._CurrentTicksCount = currentTicksCount;
            yield return null;
        }
        
        FModHandler.Play("event:/UserInteface/ContEnd");
        
        if (hideAfterCountEnd)
            gameObject.SetActive(false);

        exitMethod?.Invoke();
    }

    private void PauseCount(TimerModule module)
    {
        // Stopping the coroutine also skips its end sound and its exit callback.
        StopAllCoroutines();
        module._CurrentTicksCount = currentTicksCount;
        LeanTween.pause(label.gameObject);
        label.transform.localScale = Vector3.one * labelInitScale;
        SetTicks(currentTicksCount, unitOfMeasurement);
    }
    
    public void SetTicks(float ticksCount, string unitOfMeasurement)
    {
        label.text = ticksCount.ToString() + " " + unitOfMeasurement;
    }
}
