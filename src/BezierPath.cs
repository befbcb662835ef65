/*
 * Evaluates a cubic Bézier curve shaped by four scene transforms and estimates its length by
 * summing straight segments between points sampled along it; the length walks the same evaluator,
 * so moving a transform changes both results.
 */
using Attributes;
using UnityEngine;

public class BezierPath : MonoBehaviour
{
    [Title("Points")] [SerializeField] private Transform startPoint;

    [SerializeField] private Transform startTangent;

    [SerializeField] private Transform finalPoint;

    [SerializeField] private Transform finalTangent;

    public Transform _StarTangent => startTangent;

    public Transform _FinalTangent => finalTangent;

    public Vector3 Point(float t)
    {
        if (startPoint != null && startTangent != null && finalPoint != null && finalTangent != null)
        {
            // Bernstein form: t = 0 gives startPoint and t = 1 gives finalPoint, while the two
            // tangent transforms bend the curve between them.
            return Mathf.Pow(1f - t, 3f) * startPoint.position +
                   3f * Mathf.Pow(1f - t, 2f) * t * startTangent.position +
                   3f * (1f - t) * Mathf.Pow(t, 2f) * finalTangent.position +
                   Mathf.Pow(t, 3f) * finalPoint.position;
        }

        Debug.LogWarning("Missing points");
        return Vector2.zero;
    }

    public float Distance(float Δ = 0.1f)
    {
        var distance = 0f;
        var t = 0f;
        while (t < 1f)
        {
            var next = Point(t + Δ);
            // The last step is clamped to t = 1, so with Δ = 0.3 segments start at 0, 0.3, 0.6 and
            // 0.9 and the final one ends exactly at 1.
            if (t + Δ > 1f)
            {
                next = Point(1f);
            }

            distance += Vector3.Distance(Point(t), next);
            t += Δ;
        }

        return distance;
    }
}
