/*
 * Drives a Cinemachine virtual camera's field of view and follow distance. Awake sets the lens to
 * the usual value and records the transposer's starting Z offset. SetValue changes the field of
 * view at once, while LeanToValue tweens the field of view and the follow offset's Z over separate
 * durations. Both first cancel running tweens on the camera object, so an older tween cannot keep
 * overwriting the new value.
 */
using Cinemachine;
using UnityEngine;

public class FOVController : MonoBehaviour {
    private const float FOV_CHANGE_DELTA_TIME = 1f;
    private const float CAM_CHANGE_DELTA_TIME = 2f;
    private const float MAX_FOV = 88f;
    private const float MIN_FOV = 50f;

    public float PmaxFOV => MAX_FOV;
    public float PminFOV => MIN_FOV;
    public float PusualFOV => 60.000004f;
    public float PminMaxFOVDiff => 38f;
    public float PinitialCamPosZ => initialCamPosZ;
    /// <summary>
    /// One third of the 38-degree range, about 12.67.
    /// </summary>
    public float PfovPortion => PminMaxFOVDiff/3f;
    public float Pvalue => virtualCam.m_Lens.FieldOfView;
    
    private float initialCamPosZ;
    [SerializeField] private CinemachineVirtualCamera virtualCam;

    private void Awake() {
        
        virtualCam.m_Lens.FieldOfView = PusualFOV;
        initialCamPosZ = virtualCam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset.z;
    }

    public void SetValue(float value) {
        CancelLeans();

        virtualCam.m_Lens.FieldOfView = value;
    }
    
    public void LeanToValue(float value, float zDolly, float? timeToLeanFOV = null, float? timeToLeanCam = null){
        CancelLeans();

        var cPos = virtualCam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
        // Only Z changes; X and Y keep their current offset.
        var newPos = new Vector3(cPos.x, cPos.y, zDolly);

        // Null durations fall back to 1 second for the lens and 2 seconds for the offset.
        LeanTween.value(virtualCam.gameObject, virtualCam.m_Lens.FieldOfView, value, timeToLeanFOV ?? FOV_CHANGE_DELTA_TIME)
            .setOnUpdate((float val) => {
                virtualCam.m_Lens.FieldOfView = val;
            });

        LeanTween.value(virtualCam.gameObject, 
            virtualCam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset,
            newPos,
            timeToLeanCam ?? CAM_CHANGE_DELTA_TIME
        )
            .setOnUpdate((Vector3 val) => {
                virtualCam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset = val;
            });

    }

    public void CancelLeans() {
        LeanTween.cancel(virtualCam.gameObject);
    }
}
