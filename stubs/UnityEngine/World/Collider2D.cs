// Stand-in for UnityEngine.Collider2D, BoxCollider2D and CircleCollider2D: shapes in the object's local space
// (offset, size, radius), tested against world points through the Transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// <summary>True when the world point lies inside the shape (the object's enabled state is not checked).</summary>
        public abstract bool OverlapPoint(Vector2 point);

        /// <summary>The shape as a closed world-space polygon (circles give none).</summary>
        internal abstract List<Vector2> WorldPolygon();

        internal Vector2 World(Vector2 local) => transform.TransformPoint(new Vector3(local.x, local.y, 0));
        internal Vector2 Local(Vector2 world)
        {
            var l = transform.InverseTransformPoint(new Vector3(world.x, world.y, transform.position.z));
            return new Vector2(l.x, l.y);
        }

        // Size of the attached sprite in local units, for shapes added at run time (Unity fits them to the sprite).
        internal Sprite FitSprite()
        {
            var sr = GetComponent<SpriteRenderer>();
            return sr != null ? sr.sprite : null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] bool m_Fitted;

        /// <summary>Local size; a box never given one fits the sprite of its SpriteRenderer, as when Unity adds it.</summary>
        public Vector2 size
        {
            get { Fit(); return m_Size; }
            set { m_Size = value; m_Fitted = true; }
        }

        /// <summary>
        /// Fits on first read, not when added as Unity does, so a sprite set after AddComponent
        /// still sizes the box.
        /// </summary>
        void Fit()
        {
            if (m_Fitted) return;
            var sp = FitSprite();
            if (sp != null) { m_Size = sp.localSize; offset = sp.localCenter; }
            m_Fitted = true;
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var s = size;
            var l = Local(point) - offset;
            return Mathf.Abs(l.x) <= s.x / 2 && Mathf.Abs(l.y) <= s.y / 2;
        }

        internal override List<Vector2> WorldPolygon()
        {
            var h = size / 2;
            return new List<Vector2> {
                World(offset + new Vector2(-h.x, -h.y)), World(offset + new Vector2(h.x, -h.y)),
                World(offset + new Vector2(h.x, h.y)), World(offset + new Vector2(-h.x, h.y)) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector2 worldCenter => World(offset);
        internal float worldRadius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }

        public override bool OverlapPoint(Vector2 point) => (point - worldCenter).sqrMagnitude <= worldRadius * worldRadius;
        internal override List<Vector2> WorldPolygon() => null;
    }
}
