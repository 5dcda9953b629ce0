// Stand-in for UnityEngine's 3D collider queries: Ray, RaycastHit, Collider.Raycast (box shapes tested for real).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 rayOrigin;
        private Vector3 rayDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            rayOrigin = origin;
            rayDirection = direction.normalized;
        }

        public Vector3 origin
        {
            get { return rayOrigin; }
            set { rayOrigin = value; }
        }

        public Vector3 direction
        {
            get { return rayDirection; }
            set { rayDirection = value.normalized; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component
    {
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!gameObject.activeInHierarchy)
                return false;
            return Cast(ray, ref hitInfo, maxDistance);
        }

        internal virtual bool Cast(Ray ray, ref RaycastHit hitInfo, float maxDistance)
        {
            // Any collider type other than BoxCollider never reports a hit in this stub, whereas
            // Unity raycasts every collider shape.
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // Slab test in the box's own space.
        internal override bool Cast(Ray ray, ref RaycastHit hitInfo, float maxDistance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2f;
                if (Math.Abs(d[i]) < 1E-9f)
                {
                    if (o[i] < -half || o[i] > half)
                        return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i];
                float t2 = (half - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    s = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                    sign = s;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                    return false;
            }
            if (tMin < 0f || axis < 0)
                return false;
            Vector3 worldPoint = transform.TransformPoint(o + d * tMin + center);
            float distance = Vector3.Distance(ray.origin, worldPoint);
            if (distance > maxDistance)
                return false;
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = sign;
            hitInfo.point = worldPoint;
            hitInfo.normal = transform.TransformDirection(localNormal).normalized;
            hitInfo.distance = distance;
            return true;
        }
    }
}
