/*
 * Plays the FMOD one-shot event named by path at this object's position.
 */
using UnityEngine;

public class PickBoyChar : MonoBehaviour
{
    void PickBoy(string path)
    {
        FMODUnity.RuntimeManager.PlayOneShot(path, GetComponent<Transform>().position);
    }
}
