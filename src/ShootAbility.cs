/*
 * Fires either a football the player is holding or an airburst projectile. Charge stores a
 * swallowed ball, or marks a swallowed airblast when given null. OnActivate drains energy, shakes
 * the camera and UI, then either spits the ball or spawns an airburst whose prefab, layer, tag and
 * charged flag depend on supercharge and swallowed state. It finishes by pushing the owner
 * backward. swallowedState returns to NOTHING after every shot, after clearCharge and after
 * BurpUpBall. OnHit counts hits into ShootAbilityData.
 */
using UnityEngine;
using System;

public class ShootAbility : BaseAbilityClass {
    public enum SwallowedState { SWALLOWED_BALL, SWALLOWED_AIRBLAST, NOTHING };

    /// <summary>
    /// Class used to display player statistics
    /// </summary>
    public class ShootAbilityData : UsageData {
        /// <summary>
        /// Event names passed to OnUpdate, one for each counter.
        /// </summary>
        public const string addNormalShotEvent = "addOneNormalShot";
        public const string addChargedShotEvent = "addOneChargedShot";
        public const string addNormalHitEvent = "addOneNormalHit";
        public const string addChargedHitEvent = "addOneChargedHit";
        private int _shots;
        private int _superchargedShots;
        private int _hits;
        private int _superchargedHits;

        #region properties
        /// <summary>
        /// Uses normal shots and hits only; supercharged counts are not included.
        /// </summary>
        public int misses { get { return _shots - _hits; } }
        #endregion

        public ShootAbilityData() { }

        /// <summary>
        /// Calculation only takes normal shots into account.
        /// </summary>
        /// <returns><para>0 - if there was no normal shots.</para><para>Equation: 100 * ( normal hits / normal shots).</para></returns>
        public int accuracy() {
            // For example, 7 hits from 9 normal shots gives 77.78, which rounds to 78. With no
            // normal shots it returns 0, which also avoids dividing by zero.
            return (_shots < 1) ? 0 : Mathf.RoundToInt(((float)_hits / _shots) * 100);
        }


        /// <summary>
        /// Supercharged and normal shots are counted separately, and the event name tells listeners
        /// which counter changed.
        /// </summary>
        public void addShot(bool superCharged) {
            if (superCharged) {
                _superchargedShots++;
            } else {
                _shots++;
            }

            OnUpdate(superCharged ? addChargedShotEvent : addNormalShotEvent);
        }

        /// <summary>
        /// Add one hittimes, adjust accordingly if supercharged.
        /// </summary>
        /// <param name="chargedShot_"></param>
        public void addHit(bool chargedShot_) {
            if (chargedShot_) {
                _superchargedHits++;
            } else {
                _hits++;
            }

            OnUpdate(chargedShot_ ? addChargedHitEvent : addNormalHitEvent);
        }
        
        public int getHitCount(bool chargedHits_) {
            // Passing true returns supercharged hits, and false returns normal hits.
            return chargedHits_ ? _superchargedHits : _hits;
        }

        public override void reset() {
            base.reset();
            _shots = 0;
            _superchargedShots = 0;

            _hits = 0;
            _superchargedHits = 0;
        }

        public override string ToString() {
            // Fields are appended in this order: shots, supercharged shots, hits, supercharged
            // hits.
            return base.ToString() + " " + _shots + " " + _superchargedShots + " " + _hits + " " + _superchargedHits;
        }


    }

    private ShootAbilityData _data;
    public GameObject projectileSpawnPoint;

    /// <summary>
    /// Holds the ball while it is swallowed; null means no ball is held.
    /// </summary>
    [SerializeField] FootBallPowerupClass _footballInstance; //The football spawned when ability actvitated, 
    [SerializeField] GameObject airburstPrefab;

    /// <summary>
    /// The prefab that is spawned when supercharged and the ability is activated.
    /// </summary>
    [SerializeField] GameObject superChargedPrefab;

    /// <summary>
    /// PREFAB to spawn while holding "onhand" airblast objects.
    /// </summary>
    [SerializeField] GameObject chargedPrefab;

    [SerializeField] GameObject dispesalPrefab;

    /// <summary>
    /// Tracks what the player is holding: a ball, an airblast, or nothing.
    /// </summary>
    SwallowedState _swallowedState = SwallowedState.NOTHING;

    #region properties / overrides
    
    public override UsageData abilityData {
        get {
            return _data;
        }

        protected set {
            _data = value as ShootAbilityData;
        }
    }

    public string SOUND_PATH { get { return Owner.stats.shootSoundPath; } }

    public string CHARGED_SOUND_PATH { get { return @"event:/Sound/PlayerSounds/PlayerSuperCharge"; } }

    GlobalVariables gv { get { return GlobalVariables.instance; } }


    /// <summary>
    /// A supercharged shot uses the charged shake values. Otherwise the normal shake applies only
    /// when no ball is held, so spitting a ball gives 0.
    /// </summary>
    public float CamShakeDuration { get { return Owner.superCharged ? gv.playerCShotCamShakeDuration : (_footballInstance == null) ? gv.playerShotCamShakeDuration : 0; } }
    public float CamShakeIntensity { get { return Owner.superCharged ? gv.playerCShotCamShakeIntensity : (_footballInstance == null) ? gv.playerShotCamShakeIntensity : 0; } }
    /// <summary>
    /// Written by input code and read only inside this class.
    /// </summary>
    public Vector2 shootVector { private get; set; } //Set from input
    public float pushbackStrength { get { return Owner.stats.shotPushback; } }
    public float chargedPushbackModifier { get { return Owner.stats.chargedPushbackMod; } }
    public float baseForce { get { return Owner.stats.shotBaseForce; } }
    public float liftForce { get { return GlobalVariables.instance.shotLiftForce; } }
    public float superChargeForceModifier { get { return Owner.stats.shotChargeMod; } }
    public float maxTravelDistance { get { return Owner.stats.shotRange; } }
    public float shotSpeed { get { return Owner.stats.shotSpeed; } }
    protected override float Cooldown { get { return Owner.stats.shootCooldown; } }

    public SwallowedState swallowedState {
        get {
            return _swallowedState;
        }

        private set {
            _swallowedState = value;
        }
    }

    public FootBallPowerupClass FootballInstance { get { return _footballInstance; } }

    public GameObject DispersalPEPrefab { get { return dispesalPrefab; } }

    /// <summary>
    /// Supercharge takes priority over a swallowed airblast, and the plain airburst is the
    /// fallback.
    /// </summary>
    GameObject prefabToInst {
        get {
            GameObject prefab = airburstPrefab;
            if (Owner.superCharged) {
                prefab = superChargedPrefab;
            } else if (swallowedState == SwallowedState.SWALLOWED_AIRBLAST) {
                prefab = chargedPrefab;
            }

            return prefab;
        }
    }

    public override AbilityType typeOfAbility {
        get {
            return AbilityType.SHOOT;
        }
    }

    protected override string TriggerName {
        get {
            return "triggerFire";
        }
    }

    public override MyInput.Action AssociatedButton {
        get {
            return MyInput.Action.SHOOT;
        }
    }
    #endregion

    /// <summary>
    /// Checks that the player has enouch energy and that the ability is off cooldown.
    /// </summary>
    /// <returns></returns>
    public override bool canUse() {
        // Checks against the normal shot cost, even though a supercharged shot drains
        // chargedShotEnergyCost.
        return base.canUse() && (Owner.currentEnergy >= Owner.stats.shotEnergyCost);
    }

    #region Event callbacks

    /// <summary>
    /// Called when ability is assigned to its holder. Can be used to handle callbacks, first thing to be run.
    /// </summary>
    /// <param name="owner_"></param>
    /// <returns></returns>
    protected override void OnSet(PlayerClass owner_) {
        // Reuses the SHOOT entry from the owner's statistics; if that entry is another UsageData
        // type, the cast leaves _data null.
        UsageData data = owner_.statistics.getAbilityData(typeOfAbility);
        if(data != null) {
            _data = data as ShootAbilityData;
        }else {
            _data = new ShootAbilityData();
        }
    }


    /// <summary>
    /// Marks that the owner of character can spit out a projectile, either a football or airburst.
    /// Depending on what is passed to it.
    /// </summary>
    /// <param name="footballInstance_">The football to spit out</param>
    public void Charge(FootBallPowerupClass footballInstance_) {
        bool blockedBall = false;
        // In NOOTBALL mode with a ball already swallowed, the held ball is kept and the argument
        // is ignored. Otherwise clearCharge destroys any held ball and the argument, which may be
        // null, replaces it.
        if (LevelClass.Instance.GameMode.Type != Gameplay.Gamemodes.GamemodeType.NOOTBALL || swallowedState != SwallowedState.SWALLOWED_BALL) {
            clearCharge();
            _footballInstance = footballInstance_;
            blockedBall = true;
        }

        // A ball sets SWALLOWED_BALL and vibrates only when it replaced the previous charge. A
        // null argument with no ball held sets SWALLOWED_AIRBLAST.
        if (_footballInstance != null) {
            if (blockedBall) {
                Owner.InputInstance.vibrateController(GlobalVariables.instance.whileBallBlockedCtrlVib, "BallBlocked");
            }
            swallowedState = SwallowedState.SWALLOWED_BALL;
        } else {
            Owner.InputInstance.vibrateController(GlobalVariables.instance.whileShotBlockedCtrlVib, "ShotBlocked");
            swallowedState = SwallowedState.SWALLOWED_AIRBLAST;
        }
    }

    protected override void OnActivate() {
        // The energy cost depends on superCharged, as checked at activation time.
        Owner.drainEnergy(Owner.superCharged ? Owner.stats.chargedShotEnergyCost : Owner.stats.shotEnergyCost);
        Camera.main.GetComponent<CameraController>().ShakeCamera(CamShakeDuration, CamShakeIntensity);
        // Aims along shootVector, using LookDirection on the x axis as the up hint.
        Quaternion dir = Quaternion.LookRotation(shootVector, new Vector3(Owner.LookDirection,0,0));
        // The offset term is multiplied by zero, so spawnPos equals the spawn point's position.
        Vector3 spawnPos = projectileSpawnPoint.transform.position - (dir * Vector3.forward * 0.0f);

        //Shoot away the balls
        if (_footballInstance != null) {
            Owner.InputInstance.stopVibration("BallBlocked");
            _footballInstance.transform.SetParent(null);
            _footballInstance.gameObject.SetActive(true);

            _footballInstance.transform.position = spawnPos;
            _footballInstance.transform.rotation = dir;
            // Launches the ball along the aim direction at its maxSpeed.
            _footballInstance.GetComponent<Rigidbody>().velocity = dir * new Vector3(0, 0, _footballInstance.maxSpeed);
            // Stops the ball colliding with the shooter's capsule; both the capsule and sphere
            // colliders must exist.
            Physics.IgnoreCollision(Owner.GetComponent<CapsuleCollider>(), _footballInstance.GetComponent<SphereCollider>(), true);

            _footballInstance.OnSpit(Owner);

            // Clears the reference so a later clearCharge cannot destroy the ball now in flight.
            _footballInstance = null;


            Owner.OnSpit();

        //Shoot the airburst
        } else {
            Owner.InputInstance.stopVibration("ShotBlocked");

            // A shot counts as charged when the owner is supercharged or an airblast was
            // swallowed; only charged shots trigger the extra vibration.
            if (Owner.superCharged || swallowedState == SwallowedState.SWALLOWED_AIRBLAST) {
                _data.addShot(true);
                Owner.InputInstance.vibrateController(GlobalVariables.instance.chargedShotCtrlVib);
            } else {
                _data.addShot(false);
            }

            GameObject shot = Instantiate(prefabToInst, spawnPos, dir);
            // Supercharged shots, and shots fired while something is swallowed, go on the
            // "Unstoppable" layer and get the "SuperCharge" tag below. Plain shots use "Shot" and
            // "airBurst".
            string layer = Owner.superCharged || swallowedState != SwallowedState.NOTHING ? "Unstoppable" : "Shot";
            shot.setLayerRecursively(LayerMask.NameToLayer(layer));
            shot.getOrAddComponent<PropulsionClass>().set(shot.transform.forward * shotSpeed, Vector3.zero);
            // Lifetime is range divided by speed; a range of 12 at speed 24 lasts 0.5 s.
            float time = maxTravelDistance / shotSpeed;
            // Gives the airburst a reference to this ability along with the charged flag and its
            // lifetime.
            shot.getOrAddComponent<AirburstClass>().set(this, Owner.superCharged || (swallowedState != SwallowedState.NOTHING), time);
            if (swallowedState != SwallowedState.NOTHING) Owner.OnSpit();

            shot.tag = (Owner.superCharged || (swallowedState != SwallowedState.NOTHING)) ? "SuperCharge" : "airBurst";

        }

        AudioManager.instance.playSound(Owner.superCharged ? CHARGED_SOUND_PATH : SOUND_PATH, spawnPos); //SHOTS
        // Every shot, ball or airburst, empties the swallowed state.
        swallowedState = SwallowedState.NOTHING;
        float camIntensity = Owner.superCharged ? GlobalVariables.instance.followUIChargedShotShakeIntensity : GlobalVariables.instance.followUIShotShakeIntensity;
        float camTime = Owner.superCharged ? GlobalVariables.instance.followUIChargedShotShakeDuration : GlobalVariables.instance.followUIShotShakeDuration;
        Owner.FollowUI.Shake(camIntensity, camTime);
        // Pushes the owner opposite the aim direction; pushback 5 with a charged modifier of 2
        // applies 10.
        Owner.applyForce((-(dir * Vector3.forward)) * pushbackStrength * (Owner.superCharged ? chargedPushbackModifier : 1.0f));

    }

    protected override void OnDeactivate() { }

    public override void OnPlayerDeath() {
        base.OnPlayerDeath();
        clearCharge();
    }

    /// <summary>
    /// Removes all charges.
    /// </summary>
    internal void clearCharge() {
        // Destroys any held ball rather than releasing it, and stops both blocked-state
        // vibrations.
        swallowedState = SwallowedState.NOTHING;
        if (_footballInstance != null) {
            Destroy(_footballInstance.gameObject);
            _footballInstance = null;
        }

        Owner.InputInstance.stopVibration("BallBlocked");
        Owner.InputInstance.stopVibration("ShotBlocked");
    }

    public void OnHit(bool charged_, PlayerClass hitPlayer_) {
        //if the target has no team, always add.
        //if the target has team, only add if the target team is not the same as owner team.
        if (hitPlayer_.playerData.team == Gameplay.Team.NO_TEAM || hitPlayer_.playerData.team != this.Owner.playerData.team) {
            // The charged flag decides which hit counter increases.
            _data.addHit(charged_);
        }
    }
    #endregion

    public void BurpUpBall() {
        // Releases the held ball the same way as the ball branch of OnActivate, but gives it no
        // velocity, drains no energy and counts nothing. A ball must be held, because
        // _footballInstance is used without a null check.
        Quaternion dir = Quaternion.LookRotation(shootVector, new Vector3(Owner.LookDirection, 0, 0));
        Vector3 spawnPos = projectileSpawnPoint.transform.position - (dir * Vector3.forward * 0.0f);
        Owner.InputInstance.stopVibration("BallBlocked");
        _footballInstance.transform.SetParent(null);
        _footballInstance.gameObject.SetActive(true);

        _footballInstance.transform.position = spawnPos;
        _footballInstance.transform.rotation = dir;
        Physics.IgnoreCollision(Owner.GetComponent<CapsuleCollider>(), _footballInstance.GetComponent<SphereCollider>(), true);

        _footballInstance.OnSpit(Owner);

        _footballInstance = null;


        Owner.OnSpit();
        swallowedState = SwallowedState.NOTHING;
    }

}
