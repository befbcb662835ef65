/*
 * Turns the selected character model around its local Y axis while the pointer drags, then
 * realigns that character's shadow circle. The model's Y angle drops by speed times the horizontal
 * drag delta, and the shadow gets Pangle 90 and a rotation of -80 on X plus the negated Y and Z of
 * the circle transform.
 */
using Attributes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Personalization
{
    public class Turn : MonoBehaviour, IDragHandler
    {
        bool drag;
        [Title("Information", order = 0)]
        [SerializeField]
        Transform boy;
        [SerializeField]
        Transform girl, robot;
        [Space(order = 1)]
        [SerializeField]
        float speed;

        [Title("Components")]
        [SerializeField]
        PersonalizationManager personalizationManager;

        public void OnDrag(PointerEventData eventData)
        {
            // Pcharacter value 0 drives the boy; girl drives the girl, and every other value the
            // robot.
            if ((int)personalizationManager.Pcharacter == 0)
            {
                // Example: speed 0.5 and a drag of 10 pixels to the right lower the Y angle by 5
                // degrees; dragging left raises it.
                boy.localEulerAngles -= new Vector3(0, speed * eventData.delta.x, 0);
                personalizationManager.PboyShadowCircleTransform.Pangle = 90;
                // Recomputed on every drag event from the circle transform's current angles, so
                // the shadow follows later changes to it.
                personalizationManager.PboyShadowCircleTransform.gameObject.transform.localEulerAngles = new Vector3(-80f, -personalizationManager.PboyCircleTransform.gameObject.transform.localEulerAngles.y, -personalizationManager.PboyCircleTransform.gameObject.transform.localEulerAngles.z);
            }
            else if (personalizationManager.Pcharacter == Character.Type.girl)
            {
                girl.localEulerAngles -= new Vector3(0, speed * eventData.delta.x, 0);
                personalizationManager.PgirlShadowCircleTransform.Pangle = 90;
                personalizationManager.PgirlShadowCircleTransform.gameObject.transform.localEulerAngles = new Vector3(-80f, -personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles.y, -personalizationManager.PgirlCircleTransform.gameObject.transform.localEulerAngles.z);

            }
            else
            {
                robot.localEulerAngles -= new Vector3(0, speed * eventData.delta.x, 0);
                personalizationManager.ProbotShadowCircleTransform.Pangle = 90;
                personalizationManager.ProbotShadowCircleTransform.gameObject.transform.localEulerAngles = new Vector3(-80f, -personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles.y, -personalizationManager.ProbotCircleTransform.gameObject.transform.localEulerAngles.z);


            }
        }
    }
}
