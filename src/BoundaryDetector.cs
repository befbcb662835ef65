/*
 * Pops an indicator in while this object's trigger overlaps a collider tagged Boundary and out
 * when it leaves. It scales the RectTransform from transform.Q("IndicationBoundary") to one or
 * zero over 0.2 s and plays a sound on entry.
 */
using UnityEngine;

public class BoundaryDetector : MonoBehaviour
{
    private RectTransform indicatorBoundary;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Boundary")
        {
            indicatorBoundary = transform.Q<RectTransform>("IndicationBoundary");
            FModHandler.Play("event:/UserInteface/Over");
            LeanTween.scale(indicatorBoundary, Vector3.one, 0.2f).setEaseInExpo();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Boundary")
        {
            indicatorBoundary = transform.Q<RectTransform>("IndicationBoundary");
            LeanTween.scale(indicatorBoundary, Vector3.zero, 0.2f).setEaseInExpo();
        }
    }
}
