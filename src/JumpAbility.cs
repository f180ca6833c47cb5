/*
 * Gives the player one normal jump and one double jump, each spent until resetCanJump or death
 * clears its flag. A normal jump is allowed on the ground, while grabbing a ledge, or within a
 * grace period after leaving the ground. OnActivate picks which jump applies, counts it in
 * JumpAbilityData, spawns a timed particle effect, sets the owner's upward velocity and plays the
 * jump sound.
 */
using UnityEngine;
using EvnoTra;

public class JumpAbility : BaseAbilityClass{
    /// <summary>
    /// Class used to display player statistics
    /// </summary>
    public class JumpAbilityData : UsageData {
        /// <summary>
        /// Event names passed to OnUpdate, one for each kind of jump.
        /// </summary>
        public const string addJumpEvent = "increaseJumpCounter";
        public const string addDoubleJumpEvent = "increaseDoubleJumpCounter";
        private int _doubleJumps;
        private int _normalJumps;

        public JumpAbilityData() { }

        public void increaseJumpCount(bool isDoubleJump) {
            if (isDoubleJump) {
                _doubleJumps++;
            } else {
                _normalJumps++;
            }

            // The event name tells listeners which of the two counters changed.
            OnUpdate(isDoubleJump ? addDoubleJumpEvent : addJumpEvent);
        }

        public int getJumpCount(bool isDoubleJump) {
            // Passing true returns the double-jump count, and false returns the normal-jump count.
            return isDoubleJump ? _doubleJumps : _normalJumps;

        }

        public override void reset() {
            base.reset();
            _doubleJumps = 0;
            _normalJumps = 0;
        }

        public override string ToString() {
            // Fields are appended double jumps first, then normal jumps, after the base text.
            return base.ToString() + " " + _doubleJumps + " " + _normalJumps;
        }
    }

    private JumpAbilityData _data;
    /// <summary>
    /// Each flag stays set after its jump until resetCanJump clears both.
    /// </summary>
    bool _hasDoubleJumped = false;
    bool _hasNormalJumped = false;


    #region overrides

    public override UsageData abilityData {
        get {
            return _data;
        }

        protected set {
            _data = value as JumpAbilityData;
        }
    }

    /// <summary>
    /// Vertical speed applied on a jump; OnActivate may scale it by a modifier.
    /// </summary>
    public float jumpPower { get { return Owner.stats.jumpSpeed; } }

    public override AbilityType typeOfAbility {
        get {
            return AbilityType.JUMP;
        }

    }

    public string soundEventPath {
        get {
            return @"event:/Sound/PlayerSounds/PlayerJump";
        }

    }

    protected override string TriggerName {
        get {
            return "triggerJump";
        }
    }

    public override MyInput.Action AssociatedButton {
        get {
            return MyInput.Action.JUMP;
        }
    }
    #endregion

    public bool canNormalJump {
        get {
            // Allowed when grounded, grabbing a ledge, or within the grace period of leaving the
            // ground, and only if no normal jump has been spent yet. For example, with a 0.2 s
            // grace, leaving the ground 0.15 s ago still qualifies.
            return (!Owner.IsInAir() || Owner.InLedgeGrab || (Time.time - Owner.LastTimeUnGrounded) <= Owner.stats.firstJumpGracePeriod) && !_hasNormalJumped;
        }
    }

    public bool canDoubleJump {
        get {
            return !_hasDoubleJumped;
        }
    }

    #region event callbacks
    public override bool canUse() {
        // The ability is usable while at least one of the two jumps remains.
        return (canNormalJump || canDoubleJump) && base.canUse();
    }

    /// <summary>
    /// Switch usage data for extra statistics
    /// </summary>
    /// <param name="owner_"></param>
    protected override void OnSet(PlayerClass owner_) {
        // Reuses the JUMP entry from the owner's statistics; if that entry is another UsageData
        // type, the cast leaves _data null.
        UsageData data = owner_.statistics.getAbilityData(typeOfAbility);
        if (data != null) {
            _data = data as JumpAbilityData;
        } else {
            _data = new JumpAbilityData();
        }
    }

    protected override void OnActivate() {
        GameObject spawnedPrefab = GlobalVariables.instance.playerJumpPrefab;
        float jumpModifier = 1.0f;
        bool isNormal = false;

        bool isInAir = Owner.IsInAir();
        bool isGrabing = Owner.InLedgeGrab;
        // True when fewer seconds than the grace period have passed since the owner left the
        // ground.
        bool isCoyote = (Time.time - Owner.LastTimeUnGrounded) < Owner.stats.firstJumpGracePeriod;

        // Checks the normal-jump cases in priority order: ground first, then ledge, then grace
        // period.
        if(!_hasNormalJumped) {
            if (!isInAir) {
                isNormal = true;
            }else if(isGrabing) {
                // A jump from a ledge is 10% stronger and releases the grip.
                jumpModifier = 1.1f;
                Owner.dropLedgeGrip();
                isNormal = true;
            }else if (isCoyote) {
                isNormal = true;
            }

            if(isNormal) {
                _data.increaseJumpCount(false);
                _hasNormalJumped = true;
            }
        }

        // Any activation that does not qualify as a normal jump is spent and counted as the double
        // jump, and it uses the double-jump effect.
        if (!isNormal) {
            _hasDoubleJumped = true;
            spawnedPrefab = GlobalVariables.instance.playerDJumpPrefab;
            _data.increaseJumpCount(true);
        }

        if(spawnedPrefab != null) {
            GameObject spawned = Instantiate(spawnedPrefab, Owner.transform.position, spawnedPrefab.transform.rotation);
            // The effect removes itself after twice its particle duration. The prefab root must
            // carry a ParticleSystem, because its duration is read directly.
            spawned.AddComponent<ObjectKillerClass>().set(ObjectKillerClass.DIE_BY_TIME, spawned.GetComponent<ParticleSystem>().duration * 2);
        }


        // This replaces the whole velocity, horizontal part included; jumpPower 8 with the ledge
        // modifier gives 8.8 straight up.
        Owner.GetComponent<Rigidbody>().velocity = Vector3.up * jumpPower * jumpModifier;

        AudioManager.instance.playSound(soundEventPath, Owner.transform.position);

    }

    protected override void OnDeactivate() { }

    public void resetCanJump() {
        // Makes both the normal and the double jump available again.
        _hasDoubleJumped = false;
        _hasNormalJumped = false;
    }

    public override void OnPlayerDeath() {
        base.OnPlayerDeath();
        resetCanJump();
    }
    #endregion

}
