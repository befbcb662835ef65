/*
 * Plays the FMOD one-shot event named by path at this object's position.
 */
using UnityEngine;

public class PickRobotChar : MonoBehaviour
{
    void PickRobot(string path)
    {
        FMODUnity.RuntimeManager.PlayOneShot(path, GetComponent<Transform>().position);
    }
}
