// Stand-in for UnityEngine.Physics2D overlap queries: exact geometry over the enabled Collider2Ds on
// active objects in the scene, filtered by layer mask. Results are ordered by increasing world z (nearest the camera first).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast"

        static IEnumerable<Collider2D> Candidates(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .OrderBy(c => c.transform.position.z);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Candidates(layerMask).Where(c => c.OverlapPoint(point)).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Candidates(layerMask).Where(c => CircleTouches(c, point, radius)).ToArray();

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
    }
}
