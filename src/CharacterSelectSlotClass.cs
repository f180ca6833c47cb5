/*
 * Drives one player slot on the character select screen: set prepares an empty slot at a spawn
 * point, claim binds a controller and spawns a preview character, and vacate releases it. While
 * claimed, Update turns button presses into character, skin or team changes and ready toggling,
 * and FixedUpdate spins the preview with the stick's horizontal axis. Each spawned character drops
 * onto its spawn: LateUpdate limits it to vertical motion right after creation, and a collision
 * listener locks it fully once it lands on something below. The slot's PlayerData is handed to the
 * spawned PlayerClass, so skin and team changes take effect through updateSkin.
 */
using UnityEngine;
using MyInput;
using static Gameplay.GameData;
using Gameplay;

public class CharacterSelectSlotClass : MonoBehaviour
{
    [SerializeField]
    private Material _normalBackground;
    [SerializeField]
    private Material _teamWhiteBackground;
    [SerializeField]
    private Material _teamBlackBackground;
    [SerializeField]
    private Material _pressToLockMat;
    [SerializeField]
    private Material _pressToUnlockMat;
    [SerializeField]
    private Renderer _statsPlane;
    [SerializeField]
    private Renderer _backgroundPlane;
    [SerializeField]
    private Renderer _lockPrompt;

    [SerializeField]
    private float _characterRotationSpeed;

    private bool _isTeamGame;

    public bool ready { get; private set; }
    public bool testing { get; private set; }
    public bool occupied { get; private set; }
    public PlayerData data;

    private GameObject _spawn;
    public InputClass inputInstance { get; private set; }
    private PlayerClass _player;
    private bool _justCreatedPlayer;

    /// <summary>
    /// The slot index is read from data, so it follows whatever PlayerData set or claim leave
    /// there.
    /// </summary>
    public int index { get { return data.playerIndex; } }

    public void set(int index_, GameObject spawnPoint_)
    {
        _spawn = spawnPoint_;
        // Replaces data wholesale, so nothing from a previous occupant survives; claim later fills
        // in the controller, team, character and skin.
        data = new PlayerData(0, index_, 0, 0, Team.NO_TEAM);
        ready = false;
        occupied = false;
        hideStatsPlane();
        // Disabled so that Update, which reads inputInstance, does not run until claim supplies an
        // input.
        enabled = false;
        setJoinPrompt(null);
    }

    public void claim(InputClass input_, bool isTeamGame_)
    {
        inputInstance = input_;
        data.controllerIndex = input_.controllerIndex;
        occupied = true;
        enabled = true;
        hideStatsPlane(false);
        _isTeamGame = isTeamGame_;
        // In a team game, players with index 0–2 get team 0 and 3–5 get team 1, going by integer
        // division. Otherwise the slot gets NO_TEAM.
        data.team = (Team)(_isTeamGame ? index / 3 : (int)Team.NO_TEAM);
        data.characterIndex = 0;
        data.skinIndex = 0;
        // Character and skin are reset to 0 before spawning, so every new occupant starts on the
        // first character.
        InstantiateCharacter();
        updateStatsPlane();
        setJoinPrompt(_pressToLockMat);
        updateBackgroundMaterial(data.team);
    }

    public void vacate()
    {
        // Restores the slot's default background, worked out the same way as in claim, in case
        // switchTeam changed it.
        updateBackgroundMaterial(_isTeamGame ? (Team)(index / 3) : Team.NO_TEAM);
        inputInstance = null;
        occupied = false;
        enabled = false;
        hideStatsPlane();
        setJoinPrompt(null);
        AudioManager.instance.playSound(UISoundPlayer.backSound);
        // Ability data is cleared before the character object is destroyed, as
        // InstantiateCharacter also does.
        _player.statistics.clearAbilityData();
        Destroy(_player.gameObject);
    }

    public void unReady()
    {
        posePlayer(false);
        ready = false;

        setJoinPrompt(_pressToLockMat);
    }
    public void readyUp()
    {
        posePlayer(true);
        AudioManager.instance.playSound(UISoundPlayer.submitSound);

        setJoinPrompt(_pressToUnlockMat);
        ready = true;
    }

    private void posePlayer(bool ready_)
    {
        _player.animator.SetFloat("currentEnergy", ready_ ? 1.6f : 0.9f);
        _player.animator.SetBool("isCharging", ready_);
    }

    private void updateStatsPlane()
    {
        _statsPlane.material = _player.stats.statsPlaneMaterial;
    }

    private void hideStatsPlane(bool hidden_ = true)
    {
        _statsPlane.gameObject.SetActive(!hidden_);
    }

    public void nextCharacter()
    {
        // Character changes are ignored while ready; the player must cancel first.
        if (ready)
        {
            return;
        }
        data.nextCharacter();
        // Skin is reset because the skin count comes from the new character's data and may differ
        // from the old one.
        data.skinIndex = 0;
        InstantiateCharacter();
        updateStatsPlane();
    }

    public void setEnabled(bool value_)
    {
        if(value_)
        {
            // Respawns the current selection and shows it in the ready pose; disabling only
            // destroys the character object.
            InstantiateCharacter();
            posePlayer(true);
        }
        else if(_player != null)
        {
            Destroy(_player.gameObject);
        }
        enabled = value_;
    }

    private void InstantiateCharacter()
    {
        // deinstantiate current character
        if (_player != null)
        {
            _player.statistics.clearAbilityData();
            Destroy(_player.gameObject);
        }
        // instantiate new character
        GameObject playerGO = Instantiate(GlobalVariables.instance.playerPrefabs[data.characterIndex], _spawn.transform.position, Quaternion.AngleAxis(data.playerIndex > 2 ? -140 : 140, Vector3.up));
        // correct the scale of the player
        playerGO.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        // set player script data
        _player = playerGO.GetComponent<PlayerClass>();
        // Landing listeners are attached to each new character; lockPlayerPositionOnLanding
        // removes them after the first valid landing.
        listenToPlayerCollision(true);
        _player.set(data, null, null);
        // Team games use the team skin past the regular skins instead of the chosen skinIndex.
        if (_isTeamGame)
        {
            updateSkinIndexForTeam();
        }
        else
        {
            _player.updateSkin();
        }
        _player.setUnstoppable(true);

        // Picked up in LateUpdate, which turns off the character script and restricts its
        // rigidbody to vertical motion.
        _justCreatedPlayer = true;
    }

    public void previousCharacter()
    {
        if (ready)
        {
            return;
        }
        data.previousCharacter();
        data.skinIndex = 0;
        InstantiateCharacter();
        updateStatsPlane();
    }
    public void nextSkin()
    {
        // Wraps forward: with 3 skin names, skinIndex 2 becomes (2 + 1) % 3 = 0.
        data.skinIndex = (data.skinIndex + 1) % GlobalVariables.instance.getCharacterData(data.characterIndex).skinNames.Length;
        _player.updateSkin();
    }

    public void previousSkin()
    {
        int length = GlobalVariables.instance.getCharacterData(data.characterIndex).skinNames.Length;
        // Adding length keeps the result non-negative, since C# % keeps the sign of the dividend:
        // with 3 skins, 0 becomes (0 - 1 + 3) % 3 = 2.
        data.skinIndex = (data.skinIndex - 1 + length) % length;
        _player.updateSkin();
    }

    [System.Obsolete("should not be used, as they allow to select no team", true)]
    public void nextTeam()
    {
        _player.updateSkin();
    }

    [System.Obsolete("should not be used, as they allow to select no team", true)]
    public void previousTeam()
    {
        // % 3 because RED_TEAM and BLUE_TEAM and NO_TEAM
        data.team = (Team)(((int)data.team + 2) % 3);
        _player.updateSkin();
    }

    public void switchTeam()
    {
        // Toggles between BLUE_TEAM and RED_TEAM; any other team, including NO_TEAM, becomes
        // BLUE_TEAM.
        data.team = data.team == Team.BLUE_TEAM ? Team.RED_TEAM : Team.BLUE_TEAM;
        updateSkinIndexForTeam();
        updateBackgroundMaterial(data.team);
    }

    public void updateBackgroundMaterial(Team team)
    {
        // A team value not listed below leaves the current background material unchanged.
        switch (team)
        {
            case Team.RED_TEAM:
                _backgroundPlane.material = _teamBlackBackground;
                break;
            
            case Team.BLUE_TEAM:
                _backgroundPlane.material = _teamWhiteBackground;
                break;
            
            case Team.NO_TEAM:
                _backgroundPlane.material = _normalBackground;
                break;
            
        }
    }

    private void updateSkinIndexForTeam()
    {
        int length = GlobalVariables.instance.getCharacterData(data.characterIndex).skinNames.Length;
        // Team skins sit after the regular ones: with 3 skin names, a team whose value is 1 gets
        // skinIndex 3 + 1 = 4, outside the range that nextSkin and previousSkin cycle through.
        data.skinIndex = length + (int)data.team;
        _player.updateSkin();
    }
    
    public void setJoinPrompt(Material mat_)
    {
        _lockPrompt.material = mat_;
        // A null material hides the prompt object instead of showing it blank.
        _lockPrompt.gameObject.SetActive(mat_ != null);
    }

    /// <summary>
    /// Horizontal stick value of the claiming input; FixedUpdate turns the preview by it.
    /// </summary>
    private float rotation { get { return inputInstance.movementVector.x; } }

    // Use this for initialization
    void Start()
    {
        
    }
	
    void FixedUpdate()
    {
        if (_player != null && inputInstance != null && rotation != 0f)
        {
            // Rotates about the local Y axis by -x times _characterRotationSpeed degrees each
            // physics step, so x = 0.5 with speed 4 gives -2 degrees.
            _player.transform.Rotate(new Vector3(0, -rotation * _characterRotationSpeed, 0));
        }
    }

	// Update is called once per frame
	void Update ()
    {
        // These flags record what happened this frame so that at most one sound plays below.
        bool playerDenied = false;
        bool playerUnreadied = false;
        bool playerSwitchedCharacter = false;
        bool playerReady = false;

        // While ready, only CANCEL is handled. Otherwise only the first matching button in the
        // chain below acts each frame.
        if(ready)
        {
            if(inputInstance.WasButtonPressed(Action.CANCEL))
            {
                print("player unreadied");
                playerUnreadied = true;
                unReady();
            }
        }
        else if(testing)
        {
            if (inputInstance.WasButtonPressed(Action.CANCEL))
            {
                Debug.Log("cancel test");
                playerUnreadied = true;
            }
            else if(inputInstance.WasButtonPressed(Button.A))
            {
                playerReady = true;
                readyUp();
            }
        }
        else if (inputInstance.WasButtonPressed(Button.DPAD_LEFT))
        {
            nextCharacter();
            playerSwitchedCharacter = true;
        }
        else if (inputInstance.WasButtonPressed(Button.DPAD_RIGHT))
        {
            previousCharacter();
            playerSwitchedCharacter = true;
        }
        else if (inputInstance.WasButtonPressed(Button.DPAD_DOWN))
        {
            // In team games the vertical d-pad switches team instead of skin, because team games
            // show fixed team skins.
            if(_isTeamGame)
            {
                switchTeam();
            }
            else
            {
                nextSkin();
            }
            playerSwitchedCharacter = true;
        }
        else if (inputInstance.WasButtonPressed(Button.DPAD_UP))
        {
            if (_isTeamGame)
            {
                switchTeam();
            }
            else
            {
                previousSkin();
            }
            playerSwitchedCharacter = true;
        }
        else if (inputInstance.WasButtonPressed(Button.A))
        {
            readyUp();
        }

        // Checked in priority order, so only the first flag that is set plays its sound.
        if(playerDenied)
        {
            AudioManager.instance.playSound(UISoundPlayer.deniedSound);
        }
        else if(playerUnreadied)
        {
            AudioManager.instance.playSound(UISoundPlayer.backSound);
        }
        else if(playerSwitchedCharacter)
        {
            AudioManager.instance.playSound(UISoundPlayer.navigationSound);
        }
        else if(playerReady)
        {
            AudioManager.instance.playSound(UISoundPlayer.submitSound);
        }

    }

    void LateUpdate()
    {
        // Runs on the late update after spawning. The character script is turned off, the falling
        // animation starts, and the rigidbody may only move along Y, so the character drops
        // straight down onto the spawn.
        if(_justCreatedPlayer)
        {
            _player.enabled = false;
            _justCreatedPlayer = false;

            _player.animator.SetBool("falling", true);
            _player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        }
    }

    private void lockPlayerPositionOnLanding(CollisionMessageDispatcher player_, Collision ground_)
    {
        // Ignores collisions reported for any object other than the current character.
        if(player_.GetComponent<PlayerClass>() == _player)
        {
            // Vector from the character to the collider's transform. Within 45 degrees of straight
            // down means the thing hit is underneath the character rather than beside it.
            Vector3 dif = ground_.collider.transform.position - player_.transform.position;
            if(Vector3.Angle(dif, Vector3.down) < 45)
            {
                // Y is now frozen too, so the character stays where it landed.
                _player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
                _player.animator.SetBool("grounded", true);
                _player.animator.SetBool("falling", false);
                _player.animator.SetFloat("moveSpeed", 0);
                _player.animator.SetFloat("Aim", 0);

                // Unsubscribes so the lock happens once per spawned character.
                listenToPlayerCollision(false);
            }
        }
    }

    private void listenToPlayerCollision(bool value_)
    {
        // Makes sure a dispatcher exists on the character before listeners are added or removed.
        CollisionMessageDispatcher collisionDispatcher = _player.gameObject.getOrAddComponent<CollisionMessageDispatcher>();

        if (value_)
        {
            collisionDispatcher.OnCollisionEnterCallback.AddListener(lockPlayerPositionOnLanding);
            // Stay is also handled so that a contact whose Enter failed the angle test can still
            // lock the character later.
            collisionDispatcher.OnCollisionStayCallback.AddListener(lockPlayerPositionOnLanding);
        }
        else
        {
            collisionDispatcher.OnCollisionEnterCallback.RemoveListener(lockPlayerPositionOnLanding);
            collisionDispatcher.OnCollisionStayCallback.RemoveListener(lockPlayerPositionOnLanding);
        }
    }

    private void OnDestroy()
    {
        // Takes the spawned preview character down with the slot.
        if (_player != null)
        {
            Destroy(_player.gameObject);
        }
    }
}
