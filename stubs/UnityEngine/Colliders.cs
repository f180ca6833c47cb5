// Stand-in for Unity's engine: UnityEngine.Collider and its box, sphere and capsule kinds, PhysicMaterial, Collision,
// RaycastHit and QueryTriggerInteraction. Every collider counts as the world-space axis-aligned box around it.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }

    public abstract class Collider : Component
    {
        // Public fields are what Unity serializes, so Instantiate copies them.
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        // The body that moves this collider: on its own object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // Centre and half size in the collider's own space.
        internal abstract Vector3 localCenter { get; }
        internal abstract Vector3 localExtents { get; }

        // The world box: scaled, turned by the rotation, then boxed again.
        internal void worldBox(out Vector3 min_, out Vector3 max_)
        {
            Vector3 scale = transform.lossyScale;
            Quaternion rotation = transform.rotation;
            Vector3 centre = transform.position + rotation * Vector3.Scale(localCenter, scale);
            Vector3 half = Vector3.Scale(localExtents, scale);
            Vector3 extents = abs(rotation * new Vector3(half.x, 0f, 0f)) + abs(rotation * new Vector3(0f, half.y, 0f))
                + abs(rotation * new Vector3(0f, 0f, half.z));
            min_ = centre - extents;
            max_ = centre + extents;
        }

        private static Vector3 abs(Vector3 v_)
        {
            return new Vector3(Mathf.Abs(v_.x), Mathf.Abs(v_.y), Mathf.Abs(v_.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Vector3 localCenter => center;
        internal override Vector3 localExtents => size / 2f;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Vector3 localCenter => center;
        internal override Vector3 localExtents => new Vector3(radius, radius, radius);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        // The axis the capsule runs along: 0 x, 1 y, 2 z.
        public int direction = 1;

        internal override Vector3 localCenter => center;

        internal override Vector3 localExtents
        {
            get
            {
                Vector3 extents = new Vector3(radius, radius, radius);
                extents[direction] = Mathf.Max(height / 2f, radius);
                return extents;
            }
        }
    }

    // What OnCollisionEnter/Stay/Exit get: the other side of the contact.
    public class Collision
    {
        internal Collision(Collider collider_, Rigidbody body_)
        {
            collider = collider_;
            rigidbody = body_;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1
    }
}
