using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple class responsible for resetting the scrollbar on the Slide minigame
/// to position Y = 1 (top to bottom)
/// </summary>
public class StartInOneScrollbar : MonoBehaviour
{
    private void OnEnable() 
    {
      // The value is set 0.1 seconds later so it lands after layout has been rebuilt on enable.
      Invoke("SetValueOne", 0.1f);      
    }

    private void SetValueOne () 
    {
      // A value of 1 puts a vertical scrollbar at the top.
      GetComponent<Scrollbar>().value = 1;
    }
}
