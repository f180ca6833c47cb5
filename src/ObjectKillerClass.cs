/*
 * Destroys its GameObject under any mix of three modes held as bit flags: after a time, beyond a
 * distance from where set was called, or on its first collision. set must be called before Start.
 */
using UnityEngine;
using System;

/// <summary>
/// This class handles determining whether a projectile should be destroyed or not, and checking when one should be destroyed
/// </summary>
public class ObjectKillerClass : MonoBehaviour {
    /// <summary>
    /// Flags combine with |: DIE_BY_TIME | DIE_BY_DISTANCE is 6 and enables both checks.
    /// </summary>
    public static readonly int DIE_ON_COLLISION = 1;
    public static readonly int DIE_BY_TIME = 2;
    public static readonly int DIE_BY_DISTANCE = 4;
    private bool _hasBeenSet;
    public Vector3 startingPoint {
        get;
        private set;
    }
    private int _deathMask;
    /// <summary>
    /// Seconds in time mode, and reused as the maximum travel distance in distance mode.
    /// </summary>
    private float _lifeTime;
    public void set(int deathMask_, float lifeTime_) {
        _lifeTime = lifeTime_;
        _deathMask = deathMask_;
        if ((_deathMask & DIE_BY_TIME) == DIE_BY_TIME) {
            Destroy(gameObject, _lifeTime);
        }
        startingPoint = transform.position;
        _hasBeenSet = true;
    }
    /// <summary>
    /// Start runs before the first Update, so set has to follow AddComponent within the same frame,
    /// as getOrAddComponent followed by set does.
    /// </summary>
    private void Start() {
        if (!_hasBeenSet) {
            throw new System.InvalidOperationException("cannot start objectkillerclass before set has been called!");
        }
    }
    private void Update() {
        if ((DIE_BY_DISTANCE & _deathMask) == DIE_BY_DISTANCE) {
            // Compares squared lengths to skip a square root: a lifetime of 5 destroys the object
            // once the squared distance reaches 25.
            if ((transform.position - startingPoint).sqrMagnitude >= _lifeTime * _lifeTime) {
                Destroy(gameObject);
            }
        }
    }
    /// <summary>
    /// Without the collision flag, triggers, collisions and particle hits are all ignored.
    /// </summary>
    private bool checkDeathByCollision() {
        if ((_deathMask & DIE_ON_COLLISION) == DIE_ON_COLLISION) {
            Destroy(gameObject);
            return true;
        }
        return false;
    }
    private void OnTriggerEnter(Collider other_) {
        checkDeathByCollision();
    }
    private void OnCollisionEnter(Collision colInfo_) {
        checkDeathByCollision();
    }
    private void OnParticleCollision(GameObject other_) {
        checkDeathByCollision();
    }
}
