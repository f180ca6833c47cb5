/*
 * Drives one air-blast projectile from launch to removal. set gives it its shooter, its charge
 * state and a timed expiry, and Start records where it began. Each trigger contact is routed by
 * the other object's tag: enemies are knocked back, shields may absorb it, balls and bombs are
 * pushed, and a charged shot meeting a "SuperCharge" object sets off an area blast. When a hit
 * ends the projectile, a collision effect is spawned and kill tears it down, setting killed so
 * later contacts are ignored.
 */
using UnityEngine;
using Gameplay;
using System.Linq;

public class AirburstClass : MonoBehaviour {

    [SerializeField]
    private GameObject _onSuperchargecollisionEffectPrefab;

    public bool killed { get; private set; }
    public bool sucked { get; set; }
    public ShootAbility spawner;

    // WARNING: MUST BE SET BEFORE START IS CALLED! (NOT ACTUALLY CALLED IN CONSTRUCTOR TO KEEP UNITY HAPPY)
    private bool charged;
    public Vector3 startingPoint;
    /// <summary>
    /// These three values are read from the global settings on every access, so a change affects
    /// shots already in flight.
    /// </summary>
    private float onSCCExplosionRadius { get { return GlobalVariables.instance.superCollisionRadius; } }
    private float onSCCExplosionForce { get { return GlobalVariables.instance.superCollisionForce; } }
    private bool friendlyFireEnabled { get { return GlobalVariables.instance.FriendlyFire; } }
    public float energyValue {
        // Needs spawner to have been assigned through set, and reads the owner's current stats
        // rather than a value stored at launch.
        get { return spawner.Owner.stats.shotEnergyValue; }
    }
    public AirburstClass () {
        killed = false;
        sucked = false;
    }
    public void set (ShootAbility spawner_, bool charged_, float maxLifeTime_) {
        spawner = spawner_;
        charged = charged_;
        // Schedules the lifetime expiry by method name; kill cancels this timer, so an early hit
        // does not cause a second kill.
        Invoke("kill", maxLifeTime_);
    }
    // Use this for initialization
	void Start () {
	    // Kept so handleEnemyWasHit can report the vector travelled from launch point to impact.
	    startingPoint = transform.position;
	}
	
    private void OnTriggerEnter (Collider col_) {
        if (!killed) {
            handleHit(col_.gameObject);
        }
    }

    /// <summary>
    /// shouldDie starts true, so contacts matched by no branch also end the projectile: walls, or
    /// an uncharged shot touching a "SuperCharge" object. Balls and bombs end it after being
    /// pushed. Only self and allied player hits let it pass through, and a shield ends it only when
    /// handleWasSucked returns true.
    /// </summary>
    private void handleHit (GameObject hitObj_) {
        // should we die
        bool shouldDie = true;
        // hit a player
        if (hitObj_.tag == "Player") {
            shouldDie = false;
            PlayerClass hitPlayer = hitObj_.GetComponent<PlayerClass>();
            // we hit ourself
            if (hitPlayer == spawner.Owner) {
                handleSelfWasHit();
            }
            else if (!friendlyFireEnabled && hitPlayer.playerData.team != Team.NO_TEAM && hitPlayer.playerData.team == spawner.Owner.playerData.team) {
                handleAlliedWasHit();
            }
            else {
                shouldDie = true;
                handleEnemyWasHit(hitObj_);
            }
        }
        else if (hitObj_.tag == "Shield") {
            shouldDie = handleWasSucked(hitObj_);
        }
        else if (hitObj_.tag == "Football" || hitObj_.tag == "Bomb") {
            handleBallWasHit(hitObj_);
        }
        else if (hitObj_.tag == "SuperCharge" && charged) {
            handleChargedShotCollision(hitObj_);
        }
        if (shouldDie) {
            // The spawned effect removes itself after its particle duration, which is read from a
            // ParticleSystem on the prefab's root.
            if (GlobalVariables.instance.airBurstCollisionPrefab != null) {
                GameObject airBurstInstance = GameObject.Instantiate(GlobalVariables.instance.airBurstCollisionPrefab, transform.position, transform.rotation);

                // this should not be null, if it is then we should catch it
                airBurstInstance.getOrAddComponent<ObjectKillerClass>().set(ObjectKillerClass.DIE_BY_TIME, airBurstInstance.GetComponent<ParticleSystem>().duration);
            }
            kill();
        }
    }
    /// <summary>
    /// Ledge grip is released before any force is applied. With baseForce 10 and
    /// superChargeForceModifier 2, a charged shot pushes with 20 and an uncharged one with 10. The
    /// same value goes to OnAttacked, together with the launch-to-impact vector. The upward lift is
    /// not scaled by charge.
    /// </summary>
    private void handleEnemyWasHit (GameObject hitObj_) {
        PlayerClass hitPlayer = hitObj_.GetComponent<PlayerClass>();
        spawner.OnHit(charged, hitPlayer);
        //resolve ledge grip
        if (hitPlayer.InLedgeGrab) {
            hitPlayer.looseLedgeGrip();
        }
        //get basic force
        float force = spawner.baseForce * (charged ? spawner.superChargeForceModifier : 1f);
        //decide on effects
        if (charged) {
            hitPlayer.Freeze(); //make player unable to move
        }
        //apply basic force
        hitPlayer.applyForce(Vector3.up * spawner.liftForce);
        hitPlayer.applyForce(transform.forward * force);
        //calculate bumps counter looseing properties
        hitPlayer.OnAttacked(spawner.Owner, this.gameObject, transform.position - startingPoint, force, false);
    }

    /// <summary>
    /// Uses the same force formula as an enemy hit but pushes the Rigidbody directly, with no
    /// freeze or attack bookkeeping.
    /// </summary>
    private void handleBallWasHit (GameObject hitObj_) {
        float force = spawner.baseForce * (charged ? spawner.superChargeForceModifier : 1f);

        Rigidbody ballRigid = hitObj_.GetComponent<Rigidbody>();
        ballRigid.AddForce(Vector3.up * spawner.liftForce);
        ballRigid.AddForce(transform.forward * force);
    }
    private void handleSelfWasHit () {
        
    }
    private void handleAlliedWasHit () {
        
    }
    // returns should we die
    private bool handleWasSucked (GameObject hitObj_) {
        // find the player that was hit.
        PlayerClass hitPlayer = LevelClass.Instance.activePlayers.Where(x => x.isAlive()).FirstOrDefault(x => x.getAbility<SuckAbility>(BaseAbilityClass.AbilityType.SUCK).SuckInstance 
            == hitObj_);
        // hitPlayer is the living player whose suck-ability instance is the touched shield.
        Team mine = spawner.Owner.playerData.team;
        Team theirs = hitPlayer.playerData.team;
        // The shot is absorbed when the shield's owner is not its shooter and either side is
        // NO_TEAM, the teams differ, or CanBlockAlliedShots is on. For example, two red players
        // with that setting off let the shot through.
        sucked = hitPlayer != spawner.Owner && (mine == Team.NO_TEAM || theirs == Team.NO_TEAM || (GlobalVariables.instance.CanBlockAlliedShots && mine == theirs) || ! (mine == theirs));
        return sucked;
    }

    /// <summary>
    /// The effect and the blast are centred halfway between this shot and the object hit. The
    /// effect lives for its particle duration, or 1.5 seconds if it has no ParticleSystem.
    /// </summary>
    private void handleChargedShotCollision (GameObject hitObj_) {
        // get the midpoint between mes and them
        Vector3 midpoint = (transform.position + hitObj_.transform.position) * 0.5f;
        // spawn the effect at the midpoint
        if (_onSuperchargecollisionEffectPrefab != null) {
            Quaternion spawnRotation = Quaternion.identity;
            GameObject chargedShotCollisionEffectInstance = GameObject.Instantiate(_onSuperchargecollisionEffectPrefab, midpoint, spawnRotation);
            ParticleSystem pSystem = chargedShotCollisionEffectInstance.GetComponent<ParticleSystem>();
            float effectLifetime = 1.5f; // default lifetime
            if (pSystem != null) {
                effectLifetime = pSystem.duration;
            }
            Destroy(chargedShotCollisionEffectInstance, effectLifetime);
        }

        // trigger a detectionsphere around the midpoint. apply explosion forces.
        Collider[] colliders = Physics.OverlapSphere(midpoint, onSCCExplosionRadius, PlayerClass.ALL_PLAYERS_MASK, QueryTriggerInteraction.Ignore);
        // The overlap query is limited to the player mask and skips trigger colliders. Each
        // collider carrying a PlayerClass gets an explosion force from the midpoint with upward
        // modifier 1.
        foreach (Collider col in colliders) {
            Debug.Log("hit collider with name: " + col.name);
            PlayerClass player = col.GetComponent<PlayerClass>();
            if (player != null) {
                player.applyExplosionForce(onSCCExplosionForce, midpoint, onSCCExplosionRadius, 1f, ForceMode.Force);
            }
        }
    }
    /// <summary>
    /// killed is set first so OnTriggerEnter skips any further contacts. The object lingers for the
    /// longest child particle duration (0.5 and 2 seconds give 2), with emission stopped so live
    /// particles can finish. With no particle systems it goes at frame end. Movement, collider and
    /// this component are removed at once.
    /// </summary>
    private void kill () {
        killed = true;
        CancelInvoke("kill");
        float waitTime = 0f;
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pss) {
            if (ps.duration > waitTime) {
                waitTime = ps.duration;
            }
            ps.Stop();
        }
        Destroy(gameObject, waitTime);
        Destroy(GetComponent<PropulsionClass>());
        Destroy(GetComponent<Collider>());
        Destroy(this);
        // Destroy(this) takes effect at the end of the frame, so this spawn still runs. The
        // dispersal effect lasts its particle duration, or 1 second without a ParticleSystem.
        if (spawner.DispersalPEPrefab != null) {
            GameObject dpe = Instantiate(spawner.DispersalPEPrefab, transform.position, spawner.DispersalPEPrefab.transform.rotation);
            float dispersalLifeTime = 1f;
            ParticleSystem dPS = dpe.GetComponent<ParticleSystem>();
            if (dPS != null)
            {
                dispersalLifeTime = dPS.duration * 1f;
            }
            Destroy(dpe, dispersalLifeTime);
        }
        
    }
}
