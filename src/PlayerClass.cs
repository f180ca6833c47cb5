using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Gameplay;
using Gameplay.Gamemodes;
using MyInput;

/// <summary>
/// A player character, in a match or as the character select preview (no GUI and no level there).
/// It turns its controller's input into movement and ability use, and keeps energy, lives, score
/// and the spawn state. Abilities are components beside it and get their owner through set.
/// </summary>
public class PlayerClass : MonoBehaviour {
    /// <summary>
    /// Energy runs from 0 to 2: 0..1 is the normal bar and 1..2 the supercharge bar.
    /// </summary>
    public const float MAX_ENERGY = 2;
    /// <summary>
    /// Points for a kill, only paid in deathmatch where kills are the score.
    /// </summary>
    public const float KILL_POINTS = 1;
    private const string SUPERCHARGE_KEY = "superCharged";

    /// <summary>
    /// The four player layers "Player1".."Player4". The charged shot clash uses it to find whom to
    /// push.
    /// </summary>
    public static int ALL_PLAYERS_MASK { get { return LayerMask.GetMask("Player1", "Player2", "Player3", "Player4"); } }

    #region fields
    /// <summary>
    /// The body renderers that wear the skin material; they also blink while immortal.
    /// </summary>
    [SerializeField]
    private Renderer[] _skinRenderers = new Renderer[0];
    /// <summary>
    /// Team gear, shown only in team games.
    /// </summary>
    [SerializeField]
    private Renderer _helmet;
    [SerializeField]
    private Renderer[] _shoulderPads = new Renderer[0];

    private Rigidbody _body;
    private CapsuleCollider _capsule;
    private BaseAbilityClass[] _abilities;
    private PopupAnimationControl _popup;
    private CameraController _cameraController;
    private SpawnArrowController _spawnArrow;

    private uint _startingLives;
    private bool _dead;
    private bool _unstoppable;
    private float _immortalUntil;
    private float _stunnedUntil;

    private float _currentEnergy = 1;
    private bool _superCharged;
    private float _lastDrainTime;
    private float _lastGainTime;

    private bool _grounded = true;
    private bool _groundNear = true;
    // The body of what the player last stood on, if it has one (a springy or moving island).
    private Rigidbody _groundBody;
    private Vector3 _lookVector = Vector3.right;
    private float _lookDirection = 1;
    private float _aim;
    private Vector3 _ledgeSide;
    private float _ledgeGrabBlockedUntil;

    private PlayerClass _lastAttacker;
    private float _lastAttackedTime;
    private float _lastHitEffectTime;
    #endregion

    #region properties
    public GameData.PlayerData playerData { get; private set; }
    public CharacterStats stats { get; private set; }
    /// <summary>
    /// Outlives a single life: the level hands it to the respawned player.
    /// </summary>
    public PlayerStatistics statistics { get; set; }
    /// <summary>
    /// The HUD panel, which also counts the lives. Null in the character select preview.
    /// </summary>
    public InGameGuiController playerGUI { get; private set; }
    /// <summary>
    /// Valid from set on, also while the object is inactive waiting to respawn.
    /// </summary>
    public InputClass InputInstance { get; private set; }
    public PlayerFollowingUIController FollowUI { get; private set; }
    public Animator animator { get; private set; }

    public bool IsRespawning { get; private set; }
    public bool InLedgeGrab { get; private set; }
    /// <summary>
    /// Time.time when the player last left the ground, for the late first jump.
    /// </summary>
    public float LastTimeUnGrounded { get; private set; }

    public float currentEnergy { get { return _currentEnergy; } }
    /// <summary>
    /// Set when energy reaches the top and kept until the supercharge bar is empty, checked in
    /// Update; draining alone never clears it, so a charged shot still reads it after paying.
    /// </summary>
    public bool superCharged { get { return _superCharged; } }

    /// <summary>
    /// Aim in the XY plane, never zero.
    /// </summary>
    public Vector3 lookVector { get { return _lookVector; } }
    public Vector2 movementVector { get { return InputInstance.movementVector; } }
    /// <summary>
    /// The side the player faces, -1 or 1.
    /// </summary>
    public float LookDirection { get { return _lookDirection; } }
    public Vector3 centerOfWeight { get { return transform.TransformPoint(_capsule.center); } }

    GlobalVariables gv { get { return GlobalVariables.instance; } }
    bool isImmortal { get { return Time.time < _immortalUntil; } }
    bool isStunned { get { return Time.time < _stunnedUntil; } }
    float halfHeight { get { return _capsule.height * 0.5f * transform.lossyScale.y; } }
    float radius { get { return _capsule.radius * transform.lossyScale.x; } }
    /// <summary>
    /// Everything but players and this player's own layer.
    /// </summary>
    int groundMask { get { return ~(ALL_PLAYERS_MASK | (1 << gameObject.layer)); } }
    #endregion

    #region set up, spawn and death
    /// <summary>
    /// Components are cached here, because set is called on the fresh instance before it may be
    /// active.
    /// </summary>
    void Awake() {
        _body = GetComponent<Rigidbody>();
        _capsule = GetComponent<CapsuleCollider>();
        animator = GetComponentInChildren<Animator>();
        _abilities = GetComponentsInChildren<BaseAbilityClass>();
        FollowUI = GetComponentInChildren<PlayerFollowingUIController>();
        _popup = GetComponentInChildren<PopupAnimationControl>();
        LastTimeUnGrounded = float.NegativeInfinity;
        _lastHitEffectTime = float.NegativeInfinity;
    }

    /// <summary>
    /// May be called on an inactive object, and again on the same one with fresh data. The GUI's
    /// lives are not touched: a respawned player reuses the panel with its lives already lost.
    /// </summary>
    /// <param name="startingLives_">0 means unlimited lives.</param>
    public void set(GameData.PlayerData data_, InGameGuiController gui_, PlayerStatistics statistics_, uint startingLives_ = 0) {
        playerData = data_;
        playerGUI = gui_;
        _startingLives = startingLives_;
        statistics = statistics_;
        if (statistics == null) {
            statistics = new PlayerStatistics();
        }
        stats = gv.getCharacterData(data_.characterIndex);
        InputInstance = InputClass.GetInputInstance(data_.controllerIndex);
        _dead = false;

        // Faces the way the level turned it.
        _lookDirection = transform.forward.x < 0 ? -1 : 1;
        _lookVector = new Vector3(_lookDirection, 0, 0);

        // Abilities fetch their usage data from the statistics, so those exist by now.
        foreach (BaseAbilityClass ability in _abilities) {
            ability.set(this);
        }
        FollowUI.set(this);
        updateSkin();
    }

    /// <summary>
    /// Players in a match are followed by the camera and an off-screen arrow from their first
    /// active frame on. The preview has no level.
    /// </summary>
    void Start() {
        if (LevelClass.Instance != null) {
            _cameraController = Camera.main.GetComponent<CameraController>();
            // A hot-joined player was already added by the level; removing first keeps one entry.
            _cameraController.RemoveFocusPoint(GetPosition);
            _cameraController.AddFocusPoint(GetPosition);
            LevelClass.Instance.OSArrowController.AddTrackedObject(GetPosition, playerData.playerIndex - 1);
        }
    }

    public Vector3 GetPosition() {
        return centerOfWeight;
    }

    /// <summary>
    /// Players made at game start are only activated, never spawned, so a player counts as alive
    /// from set on; the inactive replacement waiting to respawn does not.
    /// </summary>
    public bool isAlive() {
        return !_dead && gameObject.activeSelf;
    }

    /// <summary>
    /// Without starting lives the lives are unlimited.
    /// </summary>
    public bool canRespawn() {
        return _startingLives == 0 || playerGUI.livesLeft() > 0;
    }

    /// <summary>
    /// Loses a life, gives the kill to the last enemy that hit this player in time, and takes the
    /// player out of play. The level decides afterwards whether it respawns.
    /// </summary>
    /// <param name="withEffects_">Plays the death sound, camera shake and vibration.</param>
    public void kill(bool withEffects_) {
        _dead = true;
        foreach (BaseAbilityClass ability in _abilities) {
            ability.OnPlayerDeath();
        }
        if (playerGUI != null) {
            playerGUI.looseALife();
        }

        if (_lastAttacker != null && Time.time - _lastAttackedTime <= gv.resetAttackerTime) {
            _lastAttacker.awardKill(this);
        }

        if (withEffects_) {
            AudioManager.instance.playSound(stats.deathSoundPath, transform.position);
            if (_cameraController != null) {
                _cameraController.ShakeCamera(gv.playerDeathCamShakeDuration, gv.playerDeathCamShakeIntensity);
            }
            InputInstance.vibrateController(gv.playerDeathCtrlVib);
        }

        // OnDisable ends the supercharge and removes the camera focus.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The level shows this arrow while the player waits; the player steers it.
    /// </summary>
    public void setSpawnArrow(SpawnArrowController arrow_) {
        _spawnArrow = arrow_;
        _spawnArrow.set(this);
    }

    /// <summary>
    /// The timed respawn, called by name through Invoke.
    /// </summary>
    public void Spawn() {
        Spawn(true);
    }

    /// <summary>
    /// Starts bringing the waiting player back: it is placed, the spawn arrow goes and a cloud
    /// puffs there, and it appears after the respawn delay. IsRespawning holds meanwhile.
    /// </summary>
    /// <param name="atSpawnPoint_">True puts it on a spawn point of its team; false, as when the
    /// player confirms early, drops it where its spawn arrow is.</param>
    public void Spawn(bool atSpawnPoint_) {
        IsRespawning = true;
        if (atSpawnPoint_ || _spawnArrow == null) {
            SpawnBlockClass[] spawns = LevelClass.Instance.getSpawnPointsEnsureNotEmpty(playerData.team).ToArray();
            // Locked spawns (near the king of the hill) and occupied ones are skipped while
            // another is left.
            SpawnBlockClass[] free = spawns.Where(x => !x.IsLocked && !x.isOccupied()).ToArray();
            transform.position = (free.Length > 0 ? free : spawns).getRandomEntry().transform.position;
        } else {
            transform.position = _spawnArrow.transform.position;
        }

        if (_spawnArrow != null) {
            Destroy(_spawnArrow.gameObject);
            _spawnArrow = null;
        }
        if (gv.landingCloudPrefab != null) {
            spawnEffect(gv.landingCloudPrefab, transform.position);
        }
        Invoke("appear", gv.respawnDelay);
    }

    void appear() {
        gameObject.SetActive(true);
        IsRespawning = false;
        setImmortal(gv.respawnImmortalityTime);
        InputInstance.vibrateController(gv.playerSpawnCtrlVib);
        // The HUD showed the confirm button while the player waited.
        if (playerGUI != null) {
            playerGUI.clearInventory();
        }
    }

    /// <summary>
    /// Attacks, pushes and stuns are ignored for that long, and the body blinks.
    /// </summary>
    public void setImmortal(float seconds_) {
        _immortalUntil = Time.time + seconds_;
    }

    /// <summary>
    /// For the character select preview: pushes, stuns and attacks are ignored.
    /// </summary>
    public void setUnstoppable(bool value_) {
        _unstoppable = value_;
    }

    /// <summary>
    /// Ends what is going on and holds the player still; a pending respawn is dropped.
    /// </summary>
    public void OnGameOver() {
        CancelInvoke();
        foreach (BaseAbilityClass ability in _abilities) {
            if (ability.IsActive) ability.deactivate();
        }
        if (_superCharged) {
            setSuperCharged(false);
        }
        _body.velocity = Vector3.zero;
        _body.isKinematic = true;
    }

    /// <summary>
    /// Runs on death, game over and destroy alike.
    /// </summary>
    void OnDisable() {
        if (_superCharged) {
            setSuperCharged(false);
        }
        removeFocusPoint();
    }

    void OnDestroy() {
        removeFocusPoint();
        if (_spawnArrow != null) {
            Destroy(_spawnArrow.gameObject);
        }
    }

    private void removeFocusPoint() {
        if (_cameraController != null) {
            _cameraController.RemoveFocusPoint(GetPosition);
        }
    }

    /// <summary>
    /// Skin material from the character's skins, one per player slot; team players also wear their
    /// team's gear.
    /// </summary>
    public void updateSkin() {
        Material skin = stats.skins[playerData.skinIndex].mats[playerData.playerIndex - 1];
        foreach (Renderer r in _skinRenderers) {
            r.material = skin;
        }

        bool teamGame = playerData.team != Team.NO_TEAM;
        if (_helmet != null) {
            _helmet.gameObject.SetActive(teamGame);
        }
        foreach (Renderer pad in _shoulderPads) {
            pad.gameObject.SetActive(teamGame);
        }
        if (teamGame) {
            GearMaterials gear = GearMaterials.Instance;
            if (!gear.IsLoaded) {
                // White gear is the blue team's, black gear the red team's.
                gear.LoadGearMaterials(gv.getGearMaterialFolderName(Team.BLUE_TEAM), gv.getGearMaterialFolderName(Team.RED_TEAM));
            }
            if (_helmet != null) {
                _helmet.material = gear.getHelmetMaterial(playerData.team);
            }
            foreach (Renderer pad in _shoulderPads) {
                pad.material = gear.getShoulderPadMaterial(playerData.team, playerData.playerIndex);
            }
        }
    }
    #endregion

    #region score
    /// <summary>
    /// Points of a team player count for the team too. Listeners hear of it after the change.
    /// </summary>
    public void givePoints(float points_) {
        statistics.addPoints(points_);
        if (playerGUI != null) {
            playerGUI.increaseScore(points_);
        }
        if (playerData.team != Team.NO_TEAM) {
            LevelClass.Instance.increaseTeamScore(playerData.team, points_);
        }
        statistics.OnScoreUpdated.Invoke(this);
    }

    /// <summary>
    /// The victim may be null (a goal counts as a kill for the scoring team).
    /// </summary>
    public void awardKill(PlayerClass victim_) {
        statistics.addKill();
        if (LevelClass.Instance.GameMode.Type == GamemodeType.DEATHMATCH) {
            givePoints(KILL_POINTS);
        }
    }

    /// <summary>
    /// The listeners are kept with the statistics, so they hear the respawned player too.
    /// </summary>
    public void addPlayerScoreUpdateListener(UnityAction<PlayerClass> a_) {
        statistics.OnScoreUpdated.AddListener(a_);
    }

    public void removePlayerScoreUpdateListener(UnityAction<PlayerClass> a_) {
        statistics.OnScoreUpdated.RemoveListener(a_);
    }
    #endregion

    #region energy
    /// <summary>
    /// False, and nothing drained, when there is not that much energy.
    /// </summary>
    public bool drainEnergy(float amount_) {
        if (amount_ > _currentEnergy) {
            return false;
        }
        _currentEnergy -= amount_;
        _lastDrainTime = Time.time;
        return true;
    }

    /// <summary>
    /// Reaching the top supercharges the player.
    /// </summary>
    public void gainEnergy(float amount_) {
        _currentEnergy = Mathf.Min(MAX_ENERGY, _currentEnergy + amount_);
        _lastGainTime = Time.time;
        if (_currentEnergy >= MAX_ENERGY && !_superCharged) {
            setSuperCharged(true);
        }
    }

    /// <summary>
    /// The normal bar refills once nothing drained it for a while; energy above it drifts back
    /// down once nothing was gained for a while, at its own rate while supercharged. The
    /// supercharge ends when its bar is empty.
    /// </summary>
    private void updateEnergy() {
        float dt = Time.deltaTime;
        if (_currentEnergy < 1f) {
            if (Time.time - _lastDrainTime >= stats.energyBarRefillDelay) {
                _currentEnergy = Mathf.Min(1f, _currentEnergy + stats.energyBarRefillRate * dt);
            }
        } else if (_currentEnergy > 1f && Time.time - _lastGainTime >= stats.energyBarDeviationDelay) {
            float rate = _superCharged ? stats.chargedEnergybarDeviationRate : stats.energyBarDeviationRate;
            _currentEnergy = Mathf.Max(1f, _currentEnergy - rate * dt);
        }

        if (_superCharged && _currentEnergy <= 1f) {
            setSuperCharged(false);
        }
    }

    private void setSuperCharged(bool value_) {
        _superCharged = value_;
        if (value_) {
            if (playerGUI != null) {
                playerGUI.charge();
            }
            FollowUI.Shake(SUPERCHARGE_KEY, gv.followUISChargeShakeIntensity);
            InputInstance.vibrateController(gv.onFinishChargeCtrlVib);
            InputInstance.vibrateController(gv.whileChargedCtrlVib, SUPERCHARGE_KEY);
        } else {
            if (playerGUI != null) {
                playerGUI.disCharge();
            }
            FollowUI.stopShake(SUPERCHARGE_KEY);
            InputInstance.stopVibration(SUPERCHARGE_KEY);
        }
    }
    #endregion

    #region abilities
    public T getAbility<T>(BaseAbilityClass.AbilityType type_) where T : BaseAbilityClass {
        return _abilities.FirstOrDefault(x => x.typeOfAbility == type_) as T;
    }

    /// <summary>
    /// Silences stack, so every silence needs its unsilence.
    /// </summary>
    public void silenceAbility(BaseAbilityClass.AbilityType type_, bool silence_) {
        foreach (BaseAbilityClass ability in _abilities.Where(x => x.typeOfAbility == type_)) {
            ability.Silence(silence_);
        }
    }

    /// <summary>
    /// A swallowed ball is held for spitting; anything else primes a charged shot.
    /// </summary>
    public void OnSwallow(GameObject swallowed_) {
        FootBallPowerupClass ball = swallowed_.GetComponent<FootBallPowerupClass>();
        getAbility<ShootAbility>(BaseAbilityClass.AbilityType.SHOOT).Charge(ball);
        if (ball != null && _popup != null) {
            _popup.triggerNootballAnimation();
        }
    }

    /// <summary>
    /// Clears what is shown over the player; a powerup still held shows again.
    /// </summary>
    public void OnSpit() {
        if (_popup != null) {
            _popup.clearInventory();
            UsePickupAbility usePickup = getAbility<UsePickupAbility>(BaseAbilityClass.AbilityType.USE_PICKUP);
            if (usePickup.heldPowerup != null) {
                _popup.triggerAnimation(usePickup.heldPowerup.type);
            }
        }
    }

    /// <summary>
    /// A press starts an ability that can be used. Block and charge last while their button is
    /// held (block at least its duration); the others end once their duration is over, which for
    /// shoot and jump is at once.
    /// </summary>
    private void useAbilities() {
        // The shot follows the aim; burping up a ball uses it too, so it is kept current.
        getAbility<ShootAbility>(BaseAbilityClass.AbilityType.SHOOT).shootVector = _lookVector;

        foreach (BaseAbilityClass ability in _abilities) {
            if (!ability.IsActive && InputInstance.WasButtonPressed(ability.AssociatedButton) && ability.canUse()) {
                ability.activate();
            }

            bool held = ability.typeOfAbility == BaseAbilityClass.AbilityType.SUCK || ability.typeOfAbility == BaseAbilityClass.AbilityType.CHARGE;
            if (ability.IsActive && Time.time - ability.StartTime >= ability.Duration && !(held && InputInstance.IsButtonDown(ability.AssociatedButton))) {
                ability.deactivate();
            }
        }
    }
    #endregion

    #region hits and forces
    /// <summary>
    /// Remembers an enemy attacker for the kill credit, shows the hit effect at most once per
    /// cooldown and vibrates. Nothing happens while immortal.
    /// </summary>
    /// <param name="hitVector_">Where the hit came from; callers pass the shot's travel or the
    /// shooter's position, and it is not used.</param>
    /// <param name="stun_">Also stuns for the character's hit stun time.</param>
    public void OnAttacked(PlayerClass attacker_, GameObject source_, Vector3 hitVector_, float force_, bool stun_) {
        if (isImmortal || _unstoppable) {
            return;
        }
        if (attacker_ != null && (attacker_.playerData.team == Team.NO_TEAM || attacker_.playerData.team != playerData.team)) {
            _lastAttacker = attacker_;
            _lastAttackedTime = Time.time;
        }
        if (gv.playerHitPrefab != null && Time.time - _lastHitEffectTime >= gv.playerHitCooldown) {
            spawnEffect(gv.playerHitPrefab, centerOfWeight);
            _lastHitEffectTime = Time.time;
        }
        InputInstance.vibrateController(gv.onHitCtrlVib);
        if (stun_) {
            Stun(stats.stunDurationOnHit, false);
        }
    }

    public void applyForce(Vector3 force_) {
        if (isImmortal || _unstoppable) {
            return;
        }
        _body.AddForce(force_);
    }

    public void applyExplosionForce(float force_, Vector3 position_, float radius_, float upwardsModifier_, ForceMode mode_) {
        if (isImmortal || _unstoppable) {
            return;
        }
        _body.AddExplosionForce(force_, position_, radius_, upwardsModifier_, mode_);
    }

    /// <summary>
    /// Hit by a charged shot: no moving and no abilities for the character's hit stun time.
    /// </summary>
    public void Freeze() {
        Stun(stats.stunDurationOnHit, true);
    }

    /// <summary>
    /// No moving for the duration; the abilities are silenced too if asked.
    /// </summary>
    public void Stun(float duration_, bool silenceAbilities_) {
        if (isImmortal || _unstoppable) {
            return;
        }
        _stunnedUntil = Mathf.Max(_stunnedUntil, Time.time + duration_);
        if (silenceAbilities_) {
            foreach (BaseAbilityClass ability in _abilities) {
                ability.Silence(duration_);
            }
        }
    }

    /// <summary>
    /// Someone landed on this player's fingers on a ledge.
    /// </summary>
    private void OnFingerStepped(PlayerClass stomper_) {
        if (isImmortal || _unstoppable) {
            return;
        }
        looseLedgeGrip();
        _body.AddForce(Vector3.down * gv.playerPlayerForce);
        _lastAttacker = stomper_;
        _lastAttackedTime = Time.time;
        InputInstance.vibrateController(gv.onFingerSteppedCtrlVib);
    }

    private void spawnEffect(GameObject prefab_, Vector3 position_) {
        GameObject effect = Instantiate(prefab_, position_, prefab_.transform.rotation);
        ParticleSystem ps = effect.GetComponent<ParticleSystem>();
        Destroy(effect, ps != null ? ps.duration : 1f);
    }
    #endregion

    #region movement
    public bool IsInAir() {
        return !_grounded;
    }

    /// <summary>
    /// Let go on purpose, e.g. to jump off.
    /// </summary>
    public void dropLedgeGrip() {
        releaseLedge(gv.playerGracePeriod);
    }

    /// <summary>
    /// Knocked off; the ledge can't be grabbed again for the hit stun time.
    /// </summary>
    public void looseLedgeGrip() {
        releaseLedge(stats.stunDurationOnHit);
    }

    private void releaseLedge(float noGrabTime_) {
        InLedgeGrab = false;
        _body.useGravity = true;
        _ledgeGrabBlockedUntil = Time.time + noGrabTime_;
    }

    void FixedUpdate() {
        updateGrounding();
        Vector2 move = isStunned ? Vector2.zero : InputInstance.movementVector;
        if (InLedgeGrab) {
            holdLedge(move);
        } else {
            moveBody(move);
            tryLedgeGrab(move);
        }
    }

    private void updateGrounding() {
        bool wasGrounded = _grounded;
        _grounded = groundBelow(gv.playerRaycastRange);
        _groundNear = _grounded || groundBelow(gv.playerMaxRaycast);
        if (wasGrounded && !_grounded) {
            LastTimeUnGrounded = Time.time;
        } else if (!wasGrounded && _grounded) {
            OnLanding();
        }
    }

    /// <summary>
    /// Casts down from the middle and both sides of the body, so standing on an edge counts.
    /// </summary>
    private bool groundBelow(float range_) {
        RaycastHit hit;
        for (int i = -1; i <= 1; i++) {
            Vector3 origin = centerOfWeight + Vector3.right * radius * 0.9f * i;
            if (Physics.Raycast(origin, Vector3.down, out hit, halfHeight + range_, groundMask, QueryTriggerInteraction.Ignore)) {
                _groundBody = hit.collider.attachedRigidbody;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Landing gives the jumps back and ends the air time; a hard, steep landing puffs a cloud.
    /// </summary>
    private void OnLanding() {
        getAbility<JumpAbility>(BaseAbilityClass.AbilityType.JUMP).resetCanJump();
        statistics.addAirTime(Time.time - LastTimeUnGrounded);

        Vector3 velocity = _body.velocity;
        if (gv.landingCloudPrefab != null && -velocity.y > gv.landingCloudSpeedTreshold && Vector3.Angle(velocity, Vector3.down) < gv.landingCloudAngleTreshold) {
            spawnEffect(gv.landingCloudPrefab, centerOfWeight + Vector3.down * halfHeight);
        }
    }

    /// <summary>
    /// Drives the horizontal speed toward the stick's share of the top speed, on top of the speed
    /// of the ground it stands on, with the acceleration force as the limit (less in the air). In
    /// the air without a push along the stick the body keeps its momentum, so knock-backs carry.
    /// </summary>
    private void moveBody(Vector2 move_) {
        float targetSpeed = move_.x * stats.maxMoveSpeed + (_grounded && _groundBody != null ? _groundBody.velocity.x : 0f);
        float speedDifference = targetSpeed - _body.velocity.x;
        if (!_grounded && (move_.x == 0 || Mathf.Sign(speedDifference) != Mathf.Sign(move_.x))) {
            return;
        }
        float control = _grounded ? 1f : stats.airspeedModifier;
        float force = Mathf.Clamp(speedDifference * _body.mass / Time.fixedDeltaTime, -stats.moveAccelerationForce, stats.moveAccelerationForce);
        _body.AddForce(Vector3.right * force * control);
    }

    /// <summary>
    /// Falling while pushing against a wall whose top is between chest and head grabs it, given
    /// enough energy. The jumps come back.
    /// </summary>
    private void tryLedgeGrab(Vector2 move_) {
        if (_grounded || move_.x == 0 || _body.velocity.y > 0 || _currentEnergy < stats.minLedgeGrabEnergy || Time.time < _ledgeGrabBlockedUntil) {
            return;
        }
        Vector3 side = new Vector3(Mathf.Sign(move_.x), 0, 0);
        if (wallAt(halfHeight * 0.5f, side) && !wallAt(halfHeight + gv.playerRaycastRange, side)) {
            InLedgeGrab = true;
            _ledgeSide = side;
            _body.useGravity = false;
            _body.velocity = Vector3.zero;
            statistics.addLedgeGrab();
            getAbility<JumpAbility>(BaseAbilityClass.AbilityType.JUMP).resetCanJump();
        }
    }

    /// <summary>
    /// Pulling down or away lets go; so does the wall going away.
    /// </summary>
    private void holdLedge(Vector2 move_) {
        _body.velocity = Vector3.zero;
        if (move_.y < -0.5f || move_.x * _ledgeSide.x < 0) {
            dropLedgeGrip();
        } else if (!wallAt(halfHeight * 0.5f, _ledgeSide)) {
            looseLedgeGrip();
        }
    }

    private bool wallAt(float height_, Vector3 side_) {
        return Physics.Raycast(centerOfWeight + Vector3.up * height_, side_, radius + gv.playerRaycastRange, groundMask, QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// Landing on a player who hangs on a ledge steps on their fingers: they let go and are pushed
    /// down, and this player bounces off.
    /// </summary>
    void OnCollisionEnter(Collision col_) {
        PlayerClass other = col_.collider.GetComponent<PlayerClass>();
        if (other != null && other.InLedgeGrab && centerOfWeight.y > other.centerOfWeight.y) {
            _body.AddForce(Vector3.up * gv.playerPlayerForce);
            other.OnFingerStepped(this);
            statistics.addFingerStomp();
        }
    }

    /// <summary>
    /// Touching a pickup balloon takes its powerup into the inventory and gives energy.
    /// </summary>
    void OnTriggerEnter(Collider col_) {
        BasePickupClass pickup = col_.GetComponent<BasePickupClass>();
        if (pickup != null && !pickup.Taken) {
            gainEnergy(pickup.energyValue);
            getAbility<UsePickupAbility>(BaseAbilityClass.AbilityType.USE_PICKUP).setPowerup(pickup.takeBalloon());
        }
    }
    #endregion

    #region frame
    // Update is called once per frame
    void Update() {
        // While the pause menu or a dialog holds time still, they read the input.
        if (Time.timeScale == 0) {
            return;
        }
        if (InputInstance.WasButtonPressed(Action.START) && LevelClass.Instance != null && LevelClass.Instance.Status == GameStatus.RUNNING) {
            PauseMenuClass.Instance.PauseGame(InputInstance);
            return;
        }

        updateLook();
        useAbilities();
        updateEnergy();

        // Turns the body to the side it looks to.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(new Vector3(_lookDirection, 0, 0)), stats.rotationSpeed * Time.deltaTime);

        // The body blinks while immortal: shown for the first half of each blink period.
        float blink = gv.characterImmortalityRendererBlinkTimer;
        bool visible = !isImmortal || Mathf.Repeat(Time.time, blink) < blink * 0.5f;
        foreach (Renderer r in _skinRenderers) {
            r.enabled = visible;
        }

        animator.SetFloat("currentEnergy", _currentEnergy);
        animator.SetBool("grounded", _grounded);
        animator.SetBool("falling", !_groundNear && _body.velocity.y < 0);
        animator.SetFloat("moveSpeed", Mathf.Abs(_body.velocity.x));
        animator.SetFloat("Aim", _aim);
        if (playerGUI != null) {
            playerGUI.updateBarValue(_currentEnergy);
        }
    }

    /// <summary>
    /// The look stick aims; without it the movement stick does, and with neither the last aim
    /// stays.
    /// </summary>
    private void updateLook() {
        Vector2 look = InputInstance.lookVector;
        if (look.sqrMagnitude == 0) {
            look = InputInstance.movementVector;
        }
        if (look.sqrMagnitude > 0) {
            _lookVector = ((Vector3)look).normalized;
        }
        if (_lookVector.x != 0) {
            _lookDirection = Mathf.Sign(_lookVector.x);
        }
        _aim = Mathf.MoveTowards(_aim, _lookVector.y, stats.aimRotateSpeed * Time.deltaTime);
    }
    #endregion
}
