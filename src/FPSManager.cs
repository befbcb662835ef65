/*
 * Sets Unity's target frame rate once on Awake from the serialized value, which defaults to 30.
 */
using Attributes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPSManager : MonoBehaviour
{
    [Title("Information")]
    [SerializeField] private int frameRate = 30;

    #region Unity API
    private void Awake()
    {
        Application.targetFrameRate = frameRate;
    }
    #endregion
}
