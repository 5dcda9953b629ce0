// Stand-in for UnityEngine's 2D colliders: real point-in-shape tests, no simulation and no collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        // The point in the collider's own space (before its offset), z ignored.
        internal Vector2 ToLocal(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return new Vector2(local.x, local.y) - offset;
        }

        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled)
                return false;
            return Contains(point);
        }

        /// <summary>
        /// Shapes without an override never contain a point, while in Unity every 2D collider type
        /// is tested.
        /// </summary>
        internal virtual bool Contains(Vector2 worldPoint)
        {
            return false;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> paths = new List<Vector2[]>
        {
            new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public Vector2[] points
        {
            get { return (Vector2[])paths[0].Clone(); }
            set { SetPath(0, value); }
        }

        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                while (paths.Count < value)
                    paths.Add(new Vector2[0]);
                if (paths.Count > value)
                    paths.RemoveRange(value, paths.Count - value);
            }
        }

        public Vector2[] GetPath(int index)
        {
            return (Vector2[])paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= paths.Count)
                pathCount = index + 1;
            paths[index] = (Vector2[])points.Clone();
        }

        // Even-odd rule over all paths, as holes are paths too.
        internal override bool Contains(Vector2 worldPoint)
        {
            Vector2 p = ToLocal(worldPoint);
            bool inside = false;
            foreach (Vector2[] path in paths)
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = path[i];
                    Vector2 b = path[j];
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                        inside = !inside;
                }
            }
            return inside;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Contains(Vector2 worldPoint)
        {
            Vector3 center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return (new Vector2(center.x, center.y) - worldPoint).sqrMagnitude <= r * r;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    // The engine raises no collisions; this is the shape scripts receive.
    public class Collision2D
    {
        internal ContactPoint2D[] contacts = new ContactPoint2D[0];

        public Collider2D collider { get; internal set; }

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }

        public int GetContacts(ContactPoint2D[] results)
        {
            int n = 0;
            for (; n < results.Length && n < contacts.Length; n++)
                results[n] = contacts[n];
            return n;
        }
    }
}
