/*
 * Points a Cinemachine virtual camera at the active character model on start, picking the boy,
 * girl or robot transform from the character's type.
 */
using Attributes;
using Cinemachine;
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    [Title("Informstion", order = 0)]
    [SerializeField] private Character character;    
    [Title("Components", order = 1)]
    [SerializeField] private CinemachineVirtualCamera virtualCamera;

    private void Start()
    {
        // Any type other than boy or girl falls through to the robot transform, and Follow and
        // LookAt always get the same target.
        virtualCamera.Follow = character.Ptype == Character.Type.boy ? character.Pboy.transform :
                               character.Ptype == Character.Type.girl ? character.Pgirl.transform : character.Probot.transform;

        virtualCamera.LookAt = character.Ptype == Character.Type.boy ? character.Pboy.transform :
                               character.Ptype == Character.Type.girl ? character.Pgirl.transform : character.Probot.transform;
    }
}
