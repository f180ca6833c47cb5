// Stand-in for Unity's engine: UnityEngine.Physics, a plain physics step and scene queries. Colliders are world-space
// axis-aligned boxes; a solid collider pushes a dynamic body out along the shallowest axis and stops its velocity into
// the contact; two dynamic bodies share the push by their masses and meet at their common velocity. Collision and
// trigger messages go out after each step, as in Unity.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        // Every layer but "Ignore Raycast", as Unity's Physics.DefaultRaycastLayers.
        private const int DEFAULT_RAYCAST_LAYERS = ~(1 << 2);
        private const int ALL_LAYERS = ~0;
        // Boxes this close still touch, so a body held still on the ground keeps its contact.
        private const float CONTACT_SKIN = 0.001f;

        private static readonly bool[,] _ignoredLayers = new bool[32, 32];
        private static readonly HashSet<ColliderPair> _ignoredPairs = new HashSet<ColliderPair>();
        private static Dictionary<ColliderPair, Contact> _contacts = new Dictionary<ColliderPair, Contact>();

        static Physics()
        {
            EngineHost.OnReset += reset;
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
                _ignoredPairs.Add(new ColliderPair(collider1, collider2));
            else
                _ignoredPairs.Remove(new ColliderPair(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignoredLayers[layer1, layer2] = ignore;
            _ignoredLayers[layer2, layer1] = ignore;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DEFAULT_RAYCAST_LAYERS,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DEFAULT_RAYCAST_LAYERS, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // The sphere is swept as a box grown by the radius. As in Unity, colliders around the start are not hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DEFAULT_RAYCAST_LAYERS, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            Vector3 grow = new Vector3(radius, radius, radius);
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!isQueried(collider, layerMask, queryTriggerInteraction))
                    continue;
                Vector3 min, max;
                collider.worldBox(out min, out max);
                min -= grow;
                max += grow;
                // Slab test: the ray is inside the box from enter to exit.
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int enterAxis = 0;
                bool missed = false;
                for (int axis = 0; axis < 3 && !missed; axis++)
                {
                    if (dir[axis] == 0f)
                    {
                        missed = origin[axis] < min[axis] || origin[axis] > max[axis];
                        continue;
                    }
                    float t1 = (min[axis] - origin[axis]) / dir[axis];
                    float t2 = (max[axis] - origin[axis]) / dir[axis];
                    if (t1 > t2)
                    {
                        float swap = t1;
                        t1 = t2;
                        t2 = swap;
                    }
                    if (t1 > enter)
                    {
                        enter = t1;
                        enterAxis = axis;
                    }
                    exit = Math.Min(exit, t2);
                }
                if (missed || enter < 0f || enter > exit || enter > maxDistance || (hitInfo.collider != null && enter >= hitInfo.distance))
                    continue;
                Vector3 normal = Vector3.zero;
                normal[enterAxis] = dir[enterAxis] > 0f ? -1f : 1f;
                hitInfo = new RaycastHit { collider = collider, distance = enter, point = origin + dir * enter - normal * radius };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ALL_LAYERS,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!isQueried(collider, layerMask, queryTriggerInteraction))
                    continue;
                Vector3 min, max;
                collider.worldBox(out min, out max);
                Vector3 closest = Vector3.Max(min, Vector3.Min(max, position));
                if ((closest - position).sqrMagnitude <= radius * radius)
                    found.Add(collider);
            }
            return found.ToArray();
        }

        // One physics step, called by the engine after each FixedUpdate: moves the bodies, resolves contacts and
        // sends the collision and trigger messages.
        public static void Simulate(float step)
        {
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody body in bodies)
                body.integrate(step);

            var shapes = new List<Shape>();
            var shapesOfBody = new Dictionary<Rigidbody, List<Shape>>(ReferenceEqualityComparer.Instance);
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled)
                    continue;
                var shape = new Shape(collider);
                shapes.Add(shape);
                if (shape.body == null)
                    continue;
                List<Shape> own;
                if (!shapesOfBody.TryGetValue(shape.body, out own))
                    shapesOfBody[shape.body] = own = new List<Shape>();
                own.Add(shape);
            }

            var contacts = new Dictionary<ColliderPair, Contact>();
            foreach (Rigidbody body in bodies)
            {
                List<Shape> own;
                if (shapesOfBody.TryGetValue(body, out own))
                    resolve(body, own, shapes, shapesOfBody, contacts);
            }
            sendMessages(contacts, shapes);
        }

        // Meets one body's shapes with every other shape. Deepest overlaps go first, so a body sliding over
        // a row of blocks is lifted by the block under it before the next block's edge can stop it.
        private static void resolve(Rigidbody body_, List<Shape> own_, List<Shape> shapes_, Dictionary<Rigidbody, List<Shape>> shapesOfBody_,
            Dictionary<ColliderPair, Contact> contacts_)
        {
            var meetings = new List<(Shape mine, Shape other, float volume)>();
            foreach (Shape mine in own_)
            {
                foreach (Shape other in shapes_)
                {
                    if (ReferenceEquals(other.body, body_) || !canMeet(mine.collider, other.collider))
                        continue;
                    Vector3 overlap = overlapOf(mine, other);
                    if (overlap.x > -CONTACT_SKIN && overlap.y > -CONTACT_SKIN && overlap.z > -CONTACT_SKIN)
                        meetings.Add((mine, other, Math.Max(overlap.x, 0f) * Math.Max(overlap.y, 0f) * Math.Max(overlap.z, 0f)));
                }
            }
            meetings.Sort((a, b) => b.volume.CompareTo(a.volume));

            foreach (var (mine, other, _) in meetings)
            {
                Vector3 overlap = overlapOf(mine, other);
                var pair = new ColliderPair(mine.collider, other.collider);
                if (mine.collider.isTrigger || other.collider.isTrigger)
                {
                    if (overlap.x > 0f && overlap.y > 0f && overlap.z > 0f && !contacts_.ContainsKey(pair))
                        contacts_[pair] = new Contact(mine, other, true);
                    continue;
                }
                bool dynamic = !body_.isKinematic;
                if (!dynamic && (other.body == null || other.body.isKinematic))
                    continue;
                // Apart again after an earlier push, or touching on two axes (only an edge): no contact.
                int touchingAxes = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (overlap[i] <= 0f)
                        touchingAxes++;
                }
                if (overlap.x <= -CONTACT_SKIN || overlap.y <= -CONTACT_SKIN || overlap.z <= -CONTACT_SKIN || touchingAxes > 1)
                    continue;
                if (!contacts_.ContainsKey(pair))
                    contacts_[pair] = new Contact(mine, other, false);
                if (!dynamic)
                    continue;
                // The contact's axis is the shallowest one. A side frozen on it, or a solid without a dynamic body, is
                // not moved along it and the other side takes the whole push; two dynamic sides share it by their masses.
                int axis = 0;
                for (int i = 1; i < 3; i++)
                {
                    if (overlap[i] < overlap[axis])
                        axis = i;
                }
                Rigidbody otherBody = other.body != null && !other.body.isKinematic && !other.body.isFrozen(axis) ? other.body : null;
                if (body_.isFrozen(axis) && otherBody == null)
                    continue;
                float share = body_.isFrozen(axis) ? 0f : otherBody == null ? 1f : otherBody.mass / (body_.mass + otherBody.mass);
                float side = mine.centre[axis] >= other.centre[axis] ? 1f : -1f;
                if (overlap[axis] > 0f)
                {
                    shift(body_, own_, axis, side * overlap[axis] * share);
                    if (otherBody != null)
                        shift(otherBody, shapesOfBody_[otherBody], axis, -side * overlap[axis] * (1f - share));
                }
                // Closing in, the two meet at their common velocity along the axis.
                Vector3 velocity = body_.velocity;
                Vector3 otherVelocity = otherBody != null ? otherBody.velocity : Vector3.zero;
                if ((velocity[axis] - otherVelocity[axis]) * side < 0f)
                {
                    velocity[axis] = otherVelocity[axis] = velocity[axis] * (1f - share) + otherVelocity[axis] * share;
                    body_.velocity = velocity;
                    if (otherBody != null)
                        otherBody.velocity = otherVelocity;
                }
            }
        }

        private static void shift(Rigidbody body_, List<Shape> own_, int axis_, float distance_)
        {
            Vector3 shift = Vector3.zero;
            shift[axis_] = distance_;
            body_.position += shift;
            foreach (Shape shape in own_)
            {
                shape.min += shift;
                shape.max += shift;
            }
        }

        // Enter for new contacts, Stay for lasting collisions, Exit for ended ones. A contact whose collider has gone
        // (destroyed, disabled or inactive) just drops out, with no Exit.
        private static void sendMessages(Dictionary<ColliderPair, Contact> contacts_, List<Shape> shapes_)
        {
            Dictionary<ColliderPair, Contact> previous = _contacts;
            _contacts = contacts_;
            foreach (var entry in contacts_)
            {
                bool lasting = previous.ContainsKey(entry.Key);
                if (entry.Value.trigger)
                {
                    if (!lasting)
                        entry.Value.send("OnTriggerEnter");
                }
                else
                    entry.Value.send(lasting ? "OnCollisionStay" : "OnCollisionEnter");
            }
            var live = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
            foreach (Shape shape in shapes_)
                live.Add(shape.collider);
            foreach (var entry in previous)
            {
                if (!contacts_.ContainsKey(entry.Key) && live.Contains(entry.Key.a) && live.Contains(entry.Key.b))
                    entry.Value.send(entry.Value.trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
        }

        private static bool canMeet(Collider a_, Collider b_)
        {
            return !_ignoredLayers[a_.gameObject.layer, b_.gameObject.layer] && !_ignoredPairs.Contains(new ColliderPair(a_, b_));
        }

        private static Vector3 overlapOf(Shape a_, Shape b_)
        {
            return Vector3.Min(a_.max, b_.max) - Vector3.Max(a_.min, b_.min);
        }

        private static bool isQueried(Collider collider_, int layerMask_, QueryTriggerInteraction queryTriggerInteraction_)
        {
            return collider_.enabled && (layerMask_ & (1 << collider_.gameObject.layer)) != 0
                && !(collider_.isTrigger && queryTriggerInteraction_ == QueryTriggerInteraction.Ignore);
        }

        private static void reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            Array.Clear(_ignoredLayers);
            _ignoredPairs.Clear();
            _contacts = new Dictionary<ColliderPair, Contact>();
        }

        // A collider in this step: its world box and the body that moves it.
        private class Shape
        {
            public readonly Collider collider;
            public readonly Rigidbody body;
            public Vector3 min, max;

            public Shape(Collider collider_)
            {
                collider = collider_;
                body = collider_.attachedRigidbody;
                collider_.worldBox(out min, out max);
            }

            public Vector3 centre => (min + max) / 2f;
        }

        // Two colliders in either order.
        private struct ColliderPair : IEquatable<ColliderPair>
        {
            public readonly Collider a, b;

            public ColliderPair(Collider a_, Collider b_)
            {
                a = a_;
                b = b_;
            }

            public bool Equals(ColliderPair other_)
            {
                return (ReferenceEquals(a, other_.a) && ReferenceEquals(b, other_.b)) || (ReferenceEquals(a, other_.b) && ReferenceEquals(b, other_.a));
            }

            public override bool Equals(object other_)
            {
                return other_ is ColliderPair pair && Equals(pair);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        // A touching pair as the messages need it: each side's collider and body.
        private class Contact
        {
            public readonly bool trigger;
            private readonly Collider _a, _b;
            private readonly Rigidbody _bodyA, _bodyB;

            public Contact(Shape a_, Shape b_, bool trigger_)
            {
                trigger = trigger_;
                _a = a_.collider;
                _b = b_.collider;
                _bodyA = a_.body;
                _bodyB = b_.body;
            }

            // To both sides: the collider's object and, when the collider sits on a child, its body's object.
            public void send(string message_)
            {
                sendTo(_a, _bodyA, message_, trigger ? _b : new Collision(_b, _bodyB));
                sendTo(_b, _bodyB, message_, trigger ? _a : new Collision(_a, _bodyA));
            }

            private static void sendTo(Collider self_, Rigidbody body_, string message_, object argument_)
            {
                if (self_ == null)
                    return;
                self_.gameObject.SendMessage(message_, argument_, SendMessageOptions.DontRequireReceiver);
                if (body_ != null && body_.gameObject != self_.gameObject)
                    body_.gameObject.SendMessage(message_, argument_, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
