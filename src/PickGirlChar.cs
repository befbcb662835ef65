/*
 * Plays the FMOD one-shot event named by path at this object's position.
 */
using UnityEngine;

public class PickGirlChar : MonoBehaviour
{
    void PickGirl(string path)
    {
        FMODUnity.RuntimeManager.PlayOneShot(path, GetComponent<Transform>().position);
    }
}
