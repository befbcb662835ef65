/*
 * Drives a tutorial timeline on the control panel's PlayableDirector. It pauses when the component
 * is enabled and resumes on Pres. Pres2 jumps to the next fixed time (19, 36, 51 and then 71 s) on
 * its first four calls, and after that only resumes from the current time.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimiLineTutorial : MonoBehaviour
{
    private PlayableDirector director;
    public GameObject controlPanel;
    private int contador;
    private void Awake()
    {
        // controlPanel must be assigned and carry a PlayableDirector; otherwise OnEnable fails on
        // a null director.
        director = controlPanel.GetComponent<PlayableDirector>();
    }


    void Start()
    {
        contador = 1;
    }


    private void OnEnable()
    {
        director.Pause();
    }

    private void OnDisable()
    {
     
    }

    public void Pres()
    {
        director.Play();
    }

    public void Pres2()
    {
        if (contador == 1)
        {
            director.time = 19;
        }
        else if (contador == 2)
        {
            director.time = 36;

        }
        else if (contador == 3)
        {
            director.time = 51;
        }
        else if (contador == 4)
        {
            director.time = 71;
        }
            contador++;

        director.Play();
    }
}
