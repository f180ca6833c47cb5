/*
 * Runs a channelled charge that refills the owner's energy each physics step and keeps the player
 * locked in place. OnActivate silences the jump, shoot, suck and pickup abilities, turns off
 * movement and look input, and starts a particle effect and a sound that follow the player.
 * OnFixedUpdate adds energy and swaps to the supercharge effect when energy first reaches 1. It
 * ends the charge once the owner is superCharged. LateUpdate records whether energy was still
 * below 1, which is the flag OnFixedUpdate checks on the next step. OnDeactivate undoes every
 * lock, stores the charge duration in ChargeAbilityData and lets the effect fade before removing
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FMODUnity;

public class ChargeAbility : BaseAbilityClass{
    /// <summary>
    /// Class used to display player statistics
    /// </summary>
    public class ChargeAbilityData : UsageData {
        /// <summary>
        /// Event name passed to OnUpdate each time addChargeTime records a duration.
        /// </summary>
        public const string addChargeTimeEvent = "addAChargeTime";
        /// <summary>
        /// One entry per finished charge, in seconds, kept in the order the charges ended.
        /// </summary>
        private List<float> _chargeTimes = new List<float>();

        public ChargeAbilityData() { }

        public void addChargeTime(float time_) {
            _chargeTimes.Add(time_);
            OnUpdate(addChargeTimeEvent);
        }

        /// <summary>
        /// Appends each recorded duration to the base text, separated by spaces; a base of "X" with
        /// times 1.5 and 2 gives "X 1.5 2".
        /// </summary>
        public override string ToString() {
            string output = base.ToString();
            foreach(var time in _chargeTimes) {
                output += " " + time;
            }
            return output;
        }
    }

    /// <summary>
    /// Points at the data object that OnSet takes from the owner's statistics when one exists
    /// there, so durations recorded here land in that object.
    /// </summary>
    private ChargeAbilityData _data;
    [SerializeField] GameObject chargeEffectPrefab; //Played when the the players energy is under 1 (normal)
    [SerializeField] GameObject superchargeEffectPrefab; //Played when the players energy is one (supercharged)
    [SerializeField] string chargeSoundPath;

    /// <summary>
    /// Handle to the charge sound. OnFixedUpdate moves it and feeds it the energy level, and
    /// OnDeactivate stops it and clears it.
    /// </summary>
    FMOD.Studio.EventInstance _chargeSoundEvent;

    /// <summary>
    /// Used when valid and there is a transition from normal to supercharged, this should play the supercharged effectPrefab
    /// </summary>
    GameObject chargeEffect;
    /// <summary>
    /// LateUpdate sets this after the frame's physics steps, so OnFixedUpdate compares fresh energy
    /// against last frame's state. Starting true lets the first climb to 1 trigger the effect swap.
    /// </summary>
    bool _wasBelow = true; //track when the effect swap needs to happen

    #region overrides
    /// <summary>
    /// The setter casts with "as", so assigning any other UsageData type leaves the field null.
    /// </summary>
    public override UsageData abilityData {
        get {
            return _data;
        }

        protected set {
            _data = value as ChargeAbilityData;
        }
    }

    public override MyInput.Action AssociatedButton {
        get {
            return MyInput.Action.CHARGE;
        }
    }

    public override AbilityType typeOfAbility {
        get {
            return AbilityType.CHARGE;
        }
    }

    protected override string TriggerName {
        get {
            return "isCharging";
        }
    }
    #endregion

    /// <summary>
    /// Energy per second; OnFixedUpdate multiplies it by the fixed timestep.
    /// </summary>
    public float chargeRegainRate { get { return Owner.stats.chargeRegainRate; } }

    /// <summary>
    /// Checks that it is able to charge, then also that the player is not full energy.
    /// </summary>
    /// <returns></returns>
    public override bool canUse() {
        // Besides the base checks, charging is refused while airborne or already supercharged.
        return base.canUse() && !Owner.IsInAir() && !Owner.superCharged;
    }


    /// <summary>
    /// Chooses the normal effect below 1 energy and the supercharge effect at 1 or above.
    /// </summary>
    GameObject prefabToUse { get { return Owner.currentEnergy < 1.0f ? chargeEffectPrefab : superchargeEffectPrefab; } }

    #region event Callbacks

    /// <summary>
    /// Switch to usage data class, for extra statistics.
    /// </summary>
    /// <param name="owner_"></param>
    protected override void OnSet(PlayerClass owner_) {
        // Reuses the CHARGE entry from the owner's statistics; if that entry is a different
        // UsageData type, the cast leaves _data null.
        UsageData data = owner_.statistics.getAbilityData(typeOfAbility);
        if(data != null) {
            _data = data as ChargeAbilityData;
        } else {
            _data = new ChargeAbilityData();
        }


    }

    protected override void OnActivate() {
        // Removes an effect that may still be fading from the previous OnDeactivate's delayed
        // destroy, so two effects never overlap.
        if (chargeEffect != null) {
            Destroy(chargeEffect);
        }

        // These four silences, and the input locks below, stay in force until OnDeactivate lifts
        // them.
        Owner.silenceAbility(AbilityType.JUMP, true);
        Owner.silenceAbility(AbilityType.SHOOT, true);
        Owner.silenceAbility(AbilityType.SUCK, true);
        Owner.silenceAbility(AbilityType.USE_PICKUP, true);

        Owner.InputInstance.enableMovement = false;
        Owner.InputInstance.enableLook = false;

        // The effect is placed at the owner with the prefab's own rotation, then parented so it
        // moves with the player.
        if(prefabToUse != null) {
            chargeEffect = Instantiate(prefabToUse, Owner.transform.position, prefabToUse.transform.rotation);
            chargeEffect.transform.SetParent(Owner.transform);
        }

        // An empty path plays no sound, and _chargeSoundEvent keeps whatever value it already had.
        if(chargeSoundPath != string.Empty) {
            _chargeSoundEvent = AudioManager.instance.playSound(chargeSoundPath, Owner.transform.position);
        }
    }

    protected override void OnFixedUpdate() {
        if(IsActive){
            if (_chargeSoundEvent != null) {
                _chargeSoundEvent.set3DAttributes(Owner.transform.position.To3DAttributes());
                // Parameter index 0 receives energy times 100; for example, 0.45 energy sends 45.
                _chargeSoundEvent.setParameterValueByIndex(0, Owner.currentEnergy * 100);
            }

            // With a rate of 0.5 and a fixed timestep of 0.02, each step adds 0.01 energy.
            Owner.gainEnergy(chargeRegainRate * Time.fixedDeltaTime);

            //Flip effects if the energy has "just" gone up to 1.
            if (_wasBelow && Owner.currentEnergy >= 1.0f && superchargeEffectPrefab != null) {
                // This branch runs only on the step where energy first reaches 1. The else branch
                // below is skipped on that step, so deactivation comes on a later step, after the
                // supercharge effect has appeared.
                Destroy(chargeEffect);
                chargeEffect = Instantiate(superchargeEffectPrefab, Owner.transform.position, superchargeEffectPrefab.transform.rotation);
                chargeEffect.transform.parent = Owner.transform;

            }else if(Owner.superCharged) {
                // Ends the charge once the owner is supercharged; OnDeactivate then restores input
                // and abilities.
                deactivate();
            }
        }
    }


    /// <summary>
    /// Runs after the frame's fixed steps, so the flag holds the state left by the last physics
    /// update.
    /// </summary>
    private void LateUpdate() {
        if(IsActive) {
            _wasBelow = Owner.currentEnergy < 1.0f;
        }
    }

    protected override void OnDeactivate() {
        if (_chargeSoundEvent != null) {
            _chargeSoundEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _chargeSoundEvent = null;
        }

        // Records the seconds elapsed since LastUseTime as this charge's duration.
        _data.addChargeTime(Time.time - LastUseTime);

        // Clears the animator bool that matches TriggerName, so the charging animation stops.
        Owner.animator.SetBool("isCharging", false);
        Owner.silenceAbility(AbilityType.JUMP, false);
        Owner.silenceAbility(AbilityType.SHOOT, false);
        Owner.silenceAbility(AbilityType.SUCK, false);
        Owner.silenceAbility(AbilityType.USE_PICKUP, false);
        Owner.InputInstance.enableMovement = true;
        Owner.InputInstance.enableLook = true;

        if(chargeEffect != null) {
            ParticleSystem ps = chargeEffect.GetComponent<ParticleSystem>();
            float time = 0;

            //To make sure the particle effect has finished playing before deleting it.
            if (ps != null) {
                // Stops emission and waits 1.5 times the system's duration before destroying it; a
                // 2 s system is removed after 3 s. Without a ParticleSystem the wait stays 0 and
                // the object is destroyed at once.
                time = ps.duration * 1.5f;
                ps.Stop();
            }

            Destroy(chargeEffect, time);
        }
    }

    public override void OnPlayerDeath() {
        // On death the effect is destroyed immediately, with no fade-out delay.
        base.OnPlayerDeath();
        if (chargeEffect != null) {
            Destroy(chargeEffect);
        }
    }

    #endregion
}
