// Stand-in for UnityEngine.Physics2D queries and RaycastHit2D: exact geometry over the enabled Collider2Ds on
// active objects in the scene, filtered by layer mask. Results are ordered by increasing world z (nearest the camera first).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast"
        public const int AllLayers = -1;

        static IEnumerable<Collider2D> Candidates(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .OrderBy(c => c.transform.position.z);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Candidates(layerMask).Where(c => c.OverlapPoint(point)).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            OverlapPointAll(point, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Candidates(layerMask).Where(c => CircleTouches(c, point, radius)).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        static bool CircleTouches(Collider2D c, Vector2 p, float r)
        {
            if (c is CircleCollider2D cc) return (p - cc.worldCenter).magnitude <= r + cc.worldRadius;
            if (c.OverlapPoint(p)) return true;
            var poly = c.WorldPolygon();
            for (int i = 0; i < poly.Count; i++)
                if ((ClosestOnSegment(poly[i], poly[(i + 1) % poly.Count], p) - p).magnitude <= r) return true;
            return false;
        }

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return a + ab * t;
        }

        /// <summary>The first collider along the ray (one the ray starts inside is hit at the origin).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            var dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return default;
            foreach (var c in Candidates(layerMask))
            {
                float t = RayDistance(c, origin, dir, out var normal);
                if (t >= 0 && t <= distance && t < best.distance)
                    best = new RaycastHit2D { collider = c, distance = t, point = origin + dir * t, normal = normal,
                        fraction = float.IsInfinity(distance) ? 0 : t / distance };
            }
            return best.collider != null ? best : default;
        }

        // Distance along the ray to the shape, or -1.
        static float RayDistance(Collider2D c, Vector2 o, Vector2 d, out Vector2 normal)
        {
            normal = -d;
            if (c.OverlapPoint(o)) return 0;
            float best = -1;
            if (c is CircleCollider2D cc)
            {
                var m = o - cc.worldCenter;
                float b = Vector2.Dot(m, d), q = m.sqrMagnitude - cc.worldRadius * cc.worldRadius, disc = b * b - q;
                if (disc < 0 || b > 0) return -1;
                best = -b - Mathf.Sqrt(disc);
                normal = (o + d * best - cc.worldCenter).normalized;
                return best;
            }
            var poly = c.WorldPolygon();
            for (int i = 0; i < poly.Count; i++)
            {
                Vector2 a = poly[i], e = poly[(i + 1) % poly.Count] - a;
                float den = d.x * e.y - d.y * e.x;
                if (Mathf.Abs(den) < 1e-9f) continue;
                var ao = a - o;
                float t = (ao.x * e.y - ao.y * e.x) / den, u = (ao.x * d.y - ao.y * d.x) / den;
                if (t >= 0 && u >= 0 && u <= 1 && (best < 0 || t < best)) { best = t; normal = new Vector2(e.y, -e.x).normalized; if (Vector2.Dot(normal, d) > 0) normal = -normal; }
            }
            return best;
        }
    }
}
