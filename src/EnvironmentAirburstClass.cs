/*
 * Drives a projectile fired by a ShootyBlockClass. It moves at a set speed, self-destructs once it
 * has covered its range, and on the first relevant hit pushes the target along the shooter's
 * direction and then removes itself. The killed flag makes any later trigger or collision events
 * before destruction do nothing.
 */
using UnityEngine;

public class EnvironmentAirburstClass : MonoBehaviour {
  private Vector3 force {
    // Scales the shooter's direction by its shot force, e.g. force 500 upward gives (0, 500, 0).
    get { return _spawner.ShotForce * _spawner.targetDirection; }
  }

  public bool killed { get; set; }
  public bool sucked { get; set; }
  public float energyValue { get { return _spawner.EnergyValue; } }


  private Rigidbody           _body;
  private ShootyBlockClass _spawner;

  public void set(ShootyBlockClass spawner_, float range_, float speed_) {
    _spawner = spawner_;
    _body = GetComponent<Rigidbody>();
    if (_body != null) {
      _body.velocity = transform.forward * speed_;
    }

    // Range over speed gives the flight time, e.g. range 10 and speed 5 destroys it after 2
    // seconds.
    var lifeTime = range_ / speed_;
    Destroy(gameObject, lifeTime);
  }

  private void OnTriggerEnter(Collider col_) {
    if (!killed)
      OnHit(col_.gameObject);
  }

  private void OnCollisionEnter(Collision col_) {
    if (!killed)
      OnHit(col_.gameObject);
  }

  private void OnHit(GameObject hitObj_) {
    var shouldStop = false;
    // Ignores the shooter and itself, so a shot does not stop inside its own block.
    if (hitObj_ == _spawner.gameObject || hitObj_ == gameObject) {
      return;
    }

    if (hitObj_.CompareTag("solid")) {
      shouldStop = true;
    }
    else if (hitObj_.CompareTag("Player")) {
      shouldStop = true;
      var player = hitObj_.GetComponent<PlayerClass>();
      player.applyForce(force);
      player.OnAttacked(null, gameObject, _spawner.transform.position, _spawner.ShotForce, false);
    }
    else if (hitObj_.CompareTag("Shield")) {
      shouldStop = true;
      // Flags that a shield stopped the burst; nothing here reads it.
      sucked = true;
    }
    else if (hitObj_.CompareTag("Football") || hitObj_.CompareTag("Bomb")) {
      shouldStop = true;
      var body = hitObj_.GetComponent<Rigidbody>();
      if (body != null)
        body.AddForce(force);
    }

    if (shouldStop) {
      _body.velocity = Vector3.zero;
      var ps = GetComponent<ParticleSystem>();
      if (ps != null)
        ps.Stop(true);
      // Destroy only takes effect at the end of the frame, so killed stops further hits arriving
      // in the meantime.
      killed = true;
      Destroy(gameObject);
    }
  }
}
