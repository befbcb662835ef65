// Stand-in for UnityEngine.Plane (engine math).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>Plane of the points p with Dot(normal, p) + distance == 0.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            normal = inNormal.normalized;
            distance = d;
        }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
    }
}
