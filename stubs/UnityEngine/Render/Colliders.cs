// Stand-in for Unity's colliders (UnityEngine): Collider, BoxCollider, Collider2D, BoxCollider2D,
// CircleCollider2D. They hold their shape; no physics world uses them.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        // Box and circle colliders each make one physics shape.
        public int shapeCount { get { return 1; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        // World-space box: the offset moved through the transform, the size scaled by it (rotation ignored).
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 worldSize = new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f);
                return new Bounds(transform.TransformPoint(offset), worldSize);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }
}
