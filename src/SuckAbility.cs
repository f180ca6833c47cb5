/*
 * Spawns a shield in front of the player's head that catches incoming airbursts, environment
 * airbursts and footballs. While the ability is active, OnFixedUpdate drains energy and keeps the
 * shield aligned with the look direction; it ends the ability when energy can't be drained.
 * Trigger and particle contacts reported by CollisionMessageDispatcher all go to handleSucked. A
 * catch grants energy or stores the ball through the owner, updates SuckAbilityData, marks the
 * sound as inhaled and ends the ability. OnDeactivate unsilences shooting, records the duration,
 * destroys the shield and sets the sound's Release parameter unless something was inhaled.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FMOD.Studio;

public class SuckAbility : BaseAbilityClass {
    /// <summary>
    /// Class used to display player statistics
    /// </summary>
    public class SuckAbilityData : UsageData {
        /// <summary>
        /// Event names passed to OnUpdate for the block counter and for the duration list.
        /// </summary>
        public const string increaseSuccessfullBlockCount = "increaseSuccessfullBlockTimesByOne";
        public const string addBlockTimeEvent = "addOneBlockTime";
        /// <summary>
        /// Counts airbursts and environment airbursts caught; allied catches and footballs are not
        /// counted.
        /// </summary>
        private int _blockTimes;
        /// <summary>
        /// One duration per finished activation, in seconds.
        /// </summary>
        private List<float> _suckTimes = new List<float>();

        public SuckAbilityData() { }

        public void increaseBlockTimes() {
            _blockTimes++;
            OnUpdate(increaseSuccessfullBlockCount);
        }

        public void addSuckTime(float value_) {
            _suckTimes.Add(value_);
            OnUpdate(addBlockTimeEvent);
        }

        public int getBlockTimes() {
            return _blockTimes;
        }

        public override void reset() {
            base.reset();
            // Replaces the list with a new empty one instead of clearing the old one.
            _suckTimes = new List<float>();
            _blockTimes = 0;
        }

        public override string ToString() {
            string output = base.ToString();
            // Appends each recorded duration to the base text, separated by spaces.
            foreach (var time in _suckTimes) {
                output += " " + time;
            }
            return output;
        }
    }

    private SuckAbilityData _data;
    public GameObject suckPrefab;

    GameObject _suckInstance;
    /// <summary>
    /// Transform the shield is placed in front of, one unit along lookVector.
    /// </summary>
    public GameObject _headJoint;

    /// <summary>
    /// Sound started in OnActivate; handleSucked sets its Inhaled parameter and OnDeactivate reads
    /// it.
    /// </summary>
    EventInstance _soundEvent;

    #region properties and overrides

    public override BaseAbilityClass.UsageData abilityData {
        get {
            return _data;
        }

        protected set {
            _data = value as SuckAbilityData;
        }
    }

    public string SUCK_EVENT_PATH { get { return @"event:/Sound/PlayerSounds/PlayerSuck"; } }

    bool canBlockAlliedShots { get { return GlobalVariables.instance.CanBlockAlliedShots; } }

    public override AbilityType typeOfAbility {
        get {
            return AbilityType.SUCK;
        }
    }

    protected override string TriggerName {
        get {
            return "isSucking";
        }
    }

    public override MyInput.Action AssociatedButton {
        get {
            return MyInput.Action.BLOCK;
        }
    }

    /// <summary>
    /// Duration reads shieldMinTime from the owner's stats.
    /// </summary>
    public override float Duration {
        get {
            return Owner.stats.shieldMinTime;
        }
    }

    public GameObject SuckInstance { get { return _suckInstance; } }


    protected override float Cooldown { get { return Owner.stats.shootCooldown; } }
    #endregion

    protected override void OnSet(PlayerClass owner_) {
        // Reuses the SUCK entry from the owner's statistics; if that entry is another UsageData
        // type, the cast leaves _data null.
        UsageData data = owner_.statistics.getAbilityData(typeOfAbility);
        if (data != null) {
            _data = data as SuckAbilityData;
        } else {
            _data = new SuckAbilityData();
        }
    }

    protected override void OnStart() { }

    /// <summary>
    /// Checks that the player has enough energy and that the ability is off cooldown. If there are energy funcitionalities that does not drain the energy bar, move this to virtual so the child can override droppling.
    /// </summary>
    /// <returns></returns>
    public override bool canUse() {
        // Requires more energy than the minimum shield time would drain. With shieldMinTime 0.5
        // and a drain rate of 0.4 per second, energy must exceed 0.2.
        return (Owner.currentEnergy > (Owner.stats.shieldMinTime * Owner.stats.energyBarDrainRate)) && base.canUse();
    }

    protected override void OnActivate() {
        // Shooting stays silenced until OnDeactivate.
        Owner.silenceAbility(AbilityType.SHOOT, true);
        Quaternion rotation = Quaternion.LookRotation(Owner.lookVector);
        _suckInstance = Instantiate(suckPrefab, _headJoint.transform.position + Owner.lookVector * 1.0f, rotation);

        // Both trigger and particle contacts on the shield are routed into handleSucked.
        CollisionMessageDispatcher dispatcher = _suckInstance.getOrAddComponent<CollisionMessageDispatcher>();
        dispatcher.OnTriggerEnterCallback.AddListener(OnSpawnedTriggerEnter);
        dispatcher.OnParticleCollisionCallback.AddListener(OnSpawnedParticleCollision);


        _suckInstance.setLayerRecursively(LayerMask.NameToLayer("Shield"));

        // A kinematic Rigidbody lets the shield raise trigger events while its position is set by
        // code rather than by physics.
        Rigidbody r = _suckInstance.getOrAddComponent<Rigidbody>();
        r.isKinematic = true;

        _soundEvent = AudioManager.instance.playSound(SUCK_EVENT_PATH, _suckInstance.transform.position);

    }

    protected override void OnDeactivate() {
        Owner.silenceAbility(AbilityType.SHOOT, false);

        // Records the seconds elapsed since LastUseTime as this activation's duration.
        _data.addSuckTime(Time.time - LastUseTime);

        if (_suckInstance != null) Destroy(_suckInstance);

        Owner.animator.SetBool("isSucking", false);

        float releaseValue = 0;
        // handleSucked sets Inhaled to 1 on a catch, so a value below 0.5 means nothing was
        // caught, and the sound is sent Release instead.
        _soundEvent.getParameterValue("Inhaled", out releaseValue);

        if(releaseValue < 0.5f) {
            _soundEvent.setParameterValue("Release", 1.0f);
        }

    }

    protected override void OnFixedUpdate() {
        if(IsActive) {
            // drainEnergy returning false ends the ability.
            if(!Owner.drainEnergy(Owner.stats.energyBarDrainRate * Time.fixedDeltaTime)) {
                deactivate();
            }

            

            // Keeps the shield one unit in front of the head and facing the current look
            // direction.
            _suckInstance.transform.position = _headJoint.transform.position + Owner.lookVector * 1.0f;
            _suckInstance.transform.rotation = Quaternion.LookRotation(Owner.lookVector);
        }

    }

    private void handleSucked(CollisionMessageDispatcher messageOrigin_, GameObject hitObject_) {
        // A shield that already caught something this step is gone, though its destroy waits.
        if (!IsActive) {
            return;
        }
        bool successfullAction = false;

        // The object's tag decides which kind of catch is tried.
        if (hitObject_.tag == "airBurst") {
            #region EnemyAirburst
            AirburstClass controller = hitObject_.GetComponent<AirburstClass>(); //Get the airbursts speciific class
            Gameplay.Team hitObjectTeam = controller.spawner.Owner.playerData.team; //Which team spawned this projectile
            // Proceeds if the airburst is already sucked or not yet killed.
            if (controller.sucked || !controller.killed) {

                // The owner's own airbursts are never caught.
                if (controller.spawner.Owner != Owner) { //If the blocked airburst is not fired by the same GameObject.
                    // No-team and opponent shots count as blocks. Allied shots are caught only
                    // when the global setting allows it, and they are not counted.
                    if (hitObjectTeam == Gameplay.Team.NO_TEAM) {//no team
                        _data.increaseBlockTimes();
                        didSuckAirburst(controller);
                        successfullAction = true;
                    } else if(canBlockAlliedShots && hitObjectTeam == Owner.playerData.team) { //allied when can block allies
                        didSuckAirburst(controller);
                        successfullAction = true;

                    }else if (hitObjectTeam != Owner.playerData.team){ //opponents
                        _data.increaseBlockTimes();
                        didSuckAirburst(controller);
                        successfullAction = true;
                    }
                }
            }
            #endregion
            #region Environment Airburst
        } else if (hitObject_.tag == "EnvironmentAirburst") {
            EnvironmentAirburstClass envAir = hitObject_.GetComponent<EnvironmentAirburstClass>();
            if (envAir != null) {
                // Catches the environment airburst, counts a block, and grants its energy value to
                // the owner.
                if (envAir.sucked || !envAir.killed) {
                    envAir.sucked = true;
                    _data.increaseBlockTimes();
                    Owner.gainEnergy(envAir.energyValue);
                    Owner.OnSwallow(hitObject_);
                    successfullAction = true;
                }
            }
            #endregion
        } else if (hitObject_.tag == "Football" && hitObject_.GetComponent<FootBallPowerupClass>().canBeSucked) {
            FootBallPowerupClass controller = hitObject_.GetComponent<FootBallPowerupClass>();
            Owner.OnSwallow(hitObject_);
            controller.gameObject.SetActive(false);
            controller.transform.SetParent(Owner.transform);
            controller.transform.localPosition = Vector3.zero;
            successfullAction = true;
        }

        // Any catch ends the ability at once, so each activation catches at most one object.
        if (successfullAction) {
            _soundEvent.setParameterValue("Inhaled", 1.0f);
            Owner.InputInstance.vibrateController(GlobalVariables.instance.blockCtrlVib);
            deactivate();
        }
    }

    public void OnSpawnedTriggerEnter(CollisionMessageDispatcher messageOrigin_, Collider hitCol_) {
        handleSucked(messageOrigin_, hitCol_.gameObject);
    }

    public void OnSpawnedParticleCollision(CollisionMessageDispatcher messageOrigin_, GameObject hitObject_) {
        handleSucked(messageOrigin_, hitObject_.gameObject);
    }

    /// <summary>
    /// Marks the airburst as sucked, grants its energy value, and passes it to the owner's
    /// OnSwallow.
    /// </summary>
    private void didSuckAirburst(AirburstClass controller) {
        controller.sucked = true;
        Owner.gainEnergy(controller.energyValue);
        //Set animattor for "chew"
        Owner.OnSwallow(controller.gameObject);
    }
}
