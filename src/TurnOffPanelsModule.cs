/*
 * Hides every child of panelsParent not tagged "Base" and raises the static OnExecuted, which
 * RankingModule uses to return to its result view. Execute with an ID then reopens the children
 * whose names match it, and IsOff reports a panel's state.
 */
using System;
using Attributes;
using UnityEngine;

[Serializable]
public class TurnOffPanelsModule : MinigameUIModule
{
    [SerializeField] RectTransform panelsParent;

    public static event Action OnExecuted;

    public TurnOffPanelsModule(string moduleName, TurnOffPanelsModule serializedData) : base(moduleName)
    {
        this.panelsParent = serializedData.panelsParent;
    }
    
    public override void Execute()
    {
        foreach(RectTransform chd in panelsParent)
        {
            if (!chd.CompareTag("Base"))
                chd.gameObject.SetActive(false);
            
        }
        OnExecuted?.Invoke();
    }

    public override void Execute(string specialID)
    {
        Execute();

        foreach(RectTransform chd in panelsParent)
        {
            // Names are lowercased before Contains, so an ID with capitals never matches.
            if(chd.name.ToLower().Contains(specialID))
            {
                chd.gameObject.SetActive(true);
            }
        }
        
    }

    public bool IsOff(string name)
    {
        RectTransform panel = null;
        foreach(RectTransform chd in panelsParent)
        {
            // The last matching child wins, and with no match the panel counts as off.
            if(chd.name.ToLower().Contains(name))
            {
                panel = chd;
            }
        }
        if (panel == null)
            return true;
        return !panel.gameObject.activeSelf;
    }
}
