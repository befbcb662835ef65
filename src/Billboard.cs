/*
 * Turns the object toward the main camera every frame and can pin it a set distance back along the
 * camera's view axis.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    [SerializeField] private bool paralell;
    [SerializeField] private float zPosition;
    [SerializeField] bool usePlaneDistance;

    private Vector3 initPos;

    private void Awake()
    {
        initPos = transform.position;
    }

    private void Update()
    {
        if (Camera.main.orthographic)
        {
            transform.forward = paralell ? Camera.main.transform.forward : -Camera.main.transform.forward;
        }
        else
        {
            transform.LookAt(Camera.main.transform);
        }

        if (usePlaneDistance)
        {
            // initPos is read once in Awake, so any later move is overwritten each frame while
            // this is on.
            transform.position = initPos - Camera.main.transform.forward * zPosition;
        }
    }
}
