/*
 * On Awake, if the main camera has a CinemachineBrain, this object is parented to it and placed at
 * a fixed local offset, turned 180 degrees about Y so it faces back toward the camera. Otherwise a
 * warning is logged.
 */
using Attributes;
using Cinemachine;
using UnityEngine;


public class TwoDimensionalCamera : MonoBehaviour
{
    [Title("Information")]
    [SerializeField] private Camera mainCamera;

    private void Awake()
    {
        // A missing camera reference is skipped without any message.
        if (mainCamera != null)
        {
            if (mainCamera.GetComponent<CinemachineBrain>() != null)
            {
                gameObject.transform.SetParent(mainCamera.transform);

                gameObject.transform.localPosition = new Vector3(0f, -1.233997f, 5.784088f);
                gameObject.transform.localEulerAngles = new Vector3(0f, 180.000f, 0.000f);
            }
            else
                Debug.LogWarning("Main camera dosent have cine machine brain");
        }
    }
}
