/*
 * Each physics or destroy message Unity sends to this object goes straight to its matching event,
 * with nothing filtered or buffered. Listeners subscribe through the read-only properties and tell
 * dispatchers apart by the first argument, so one handler can serve several objects.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Passes the physics messages of its GameObject on as events, each with this dispatcher first, so
/// that scripts elsewhere can react to what touches it.
/// </summary>
public class CollisionMessageDispatcher : MonoBehaviour
{
    public class CollisionEvent : UnityEvent<CollisionMessageDispatcher, Collision> { }
    public class ColliderEvent : UnityEvent<CollisionMessageDispatcher, Collider> { }
    public class GameObjectEvent : UnityEvent<CollisionMessageDispatcher, GameObject> { }
    public class DispatcherEvent : UnityEvent<CollisionMessageDispatcher> { }

    /// <summary>
    /// The events are created with the component, so they are never null and listeners can
    /// subscribe right after AddComponent.
    /// </summary>
    private CollisionEvent _onCollisionEnter = new CollisionEvent();
    private CollisionEvent _onCollisionStay = new CollisionEvent();
    private ColliderEvent _onTriggerEnter = new ColliderEvent();
    private GameObjectEvent _onParticleCollision = new GameObjectEvent();
    private DispatcherEvent _onDestroy = new DispatcherEvent();

    /// <summary>
    /// Getters only: callers can add and remove listeners but cannot swap out the event.
    /// </summary>
    public CollisionEvent OnCollisionEnterCallback { get { return _onCollisionEnter; } }
    public CollisionEvent OnCollisionStayCallback { get { return _onCollisionStay; } }
    public ColliderEvent OnTriggerEnterCallback { get { return _onTriggerEnter; } }
    public GameObjectEvent OnParticleCollisionCallback { get { return _onParticleCollision; } }
    public DispatcherEvent OnMessageDispatcherDestroyCallback { get { return _onDestroy; } }

    private void OnCollisionEnter(Collision collision_)
    {
        _onCollisionEnter.Invoke(this, collision_);
    }

    private void OnCollisionStay(Collision collision_)
    {
        _onCollisionStay.Invoke(this, collision_);
    }

    private void OnTriggerEnter(Collider col_)
    {
        _onTriggerEnter.Invoke(this, col_);
    }

    /// <summary>
    /// Particle collisions give the other GameObject, not a Collision, hence their own event type.
    /// </summary>
    private void OnParticleCollision(GameObject other_)
    {
        _onParticleCollision.Invoke(this, other_);
    }

    /// <summary>
    /// Lets listeners drop their references to this dispatcher before it goes away.
    /// </summary>
    private void OnDestroy()
    {
        _onDestroy.Invoke(this);
    }
}
