/*
 * Component whose public Begin method is empty, so calling it has no effect.
 */
using UnityEngine;

public class AscensorTutorial : MonoBehaviour
{

    public void Begin()
    { 
        
    }

}
