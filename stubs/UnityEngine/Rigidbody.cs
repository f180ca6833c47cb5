// Stand-in for Unity's engine: UnityEngine.Rigidbody (a body that Physics.Simulate moves) and the enums that set it up.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum CollisionDetectionMode
    {
        Continuous = 1
    }

    public class Rigidbody : Component
    {
        // Public fields are what Unity serializes, so Instantiate copies them.
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;

        private Vector3 _velocity;
        // Force/mass and Acceleration, applied over the next step.
        private Vector3 _acceleration;
        // Impulse/mass and VelocityChange, applied at the next step.
        private Vector3 _velocityChange;
        private Vector3? _movePosition;

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _acceleration += force / mass; break;
                case ForceMode.Acceleration: _acceleration += force; break;
                case ForceMode.Impulse: _velocityChange += force / mass; break;
                case ForceMode.VelocityChange: _velocityChange += force; break;
            }
        }

        // Pushes away from the explosion, less with distance; nothing beyond the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 offset = position - explosionPosition;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((offset + Vector3.up * upwardsModifier).normalized * explosionForce * falloff, mode);
        }

        // Takes effect at the next physics step.
        public void MovePosition(Vector3 position)
        {
            _movePosition = position;
        }

        internal bool isFrozen(int axis_)
        {
            return (constraints & (RigidbodyConstraints)(2 << axis_)) != 0;
        }

        // One step: gravity, forces and drag change the velocity, frozen axes keep still, then the
        // transform moves (to the MovePosition target when one is pending). Kinematic bodies only follow MovePosition.
        internal void integrate(float deltaTime_)
        {
            if (!isKinematic)
            {
                Vector3 acceleration = _acceleration + (useGravity ? Physics.gravity : Vector3.zero);
                _velocity = (_velocity + _velocityChange + acceleration * deltaTime_) * Mathf.Clamp01(1f - drag * deltaTime_);
                for (int axis = 0; axis < 3; axis++)
                {
                    if (isFrozen(axis))
                        _velocity[axis] = 0f;
                }
            }
            if (_movePosition.HasValue)
                position = _movePosition.Value;
            else if (!isKinematic)
                position += _velocity * deltaTime_;
            _acceleration = Vector3.zero;
            _velocityChange = Vector3.zero;
            _movePosition = null;
        }
    }
}
