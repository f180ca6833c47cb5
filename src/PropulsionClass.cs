using UnityEngine;

/// <summary>
/// Moves its object by its own transform with a velocity and a steady acceleration. Shots carry no
/// scripted Rigidbody, so this is what flies them.
/// </summary>
public class PropulsionClass : MonoBehaviour {
    private Vector3 _velocity;
    private Vector3 _acceleration;

    /// <summary>
    /// Replaces both values; the object moves from the next physics step on.
    /// </summary>
    public void set(Vector3 velocity_, Vector3 acceleration_) {
        _velocity = velocity_;
        _acceleration = acceleration_;
    }

    // Moves in step with physics, so trigger checks see the new position; a time scale of 0
    // holds the shot still.
    void FixedUpdate() {
        float dt = Time.fixedDeltaTime;
        transform.position += _velocity * dt;
        _velocity += _acceleration * dt;
    }
}
