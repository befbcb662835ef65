/*
 * Aims a tail particle effect at a head marker on a UI and sets the particles' lifetime so they
 * cover exactly the gap between the two. Awake caches the main and velocity-over-lifetime modules
 * of the first particle system under the tail. Start then measures once, so later moves of either
 * end are not followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackVfx : MonoBehaviour
{
    [SerializeField] private RectTransform headVfx;
    [SerializeField] private RectTransform tailVfx;

    /// <summary>
    /// Module structs are handles: setting their properties writes straight to the particle system,
    /// so caching them in Awake is enough.
    /// </summary>
    private ParticleSystem.VelocityOverLifetimeModule velocityModule;
    private ParticleSystem.MainModule mainModule;

    private void Awake()
    {
        velocityModule = tailVfx.GetComponentInChildren<ParticleSystem>().velocityOverLifetime;
        mainModule = tailVfx.GetComponentInChildren<ParticleSystem>().main;
    }

    private void Start()
    {
        //Measuring

        Vector3 uiPanelSize = transform.root.GetComponentInChildren<CanvasScaler>().GetComponent<RectTransform>().sizeDelta;
        Vector3 answerPosition = headVfx.position;
        Vector3 originPosition = tailVfx.position;
        // Atan2(dx, dy) measures from the up axis, clockwise positive; a head straight to the
        // right gives 90, so the tail turns -90 about Z and its up axis points at the head.
        float angleToArrowMove = Mathf.Atan2(answerPosition.x - originPosition.x, answerPosition.y - originPosition.y) * Mathf.Rad2Deg;
        tailVfx.rotation = Quaternion.Euler(0, 0, -angleToArrowMove);
        // Positions are scaled by panel size over screen size, so the distance is in panel units;
        // a 1080-wide panel on a 2160-pixel screen halves x.
        answerPosition = new Vector3(answerPosition.x * uiPanelSize.x / Screen.width, answerPosition.y * uiPanelSize.y / Screen.height,0);
        originPosition = new Vector3(originPosition.x * uiPanelSize.x / Screen.width, originPosition.y * uiPanelSize.y / Screen.height,0);
        float distance = Vector3.Distance(answerPosition, originPosition);
        float speed = velocityModule.y.constant;
        // Lifetime is distance over the constant y velocity: 600 units at 300 per second gives 2
        // seconds.
        mainModule.startLifetime = distance / speed ;
    }
}
