/*
 * Holds game-wide settings, tuning numbers, prefabs, sprites and per-character stats in one scene
 * object that other code reaches through the static instance property. On first use, that property
 * instantiates a prefab loaded from Resources. Start keeps the first registered instance and
 * destroys any later copy, and the object and its player holder persist across scene loads. A few
 * helpers map a team to a sprite or material folder name, pick a random menu track, and return
 * character stats by index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Gameplay;
using MyCollections;

public class GlobalVariables : MonoBehaviour 
{
    public static readonly string MAIN_MENU_SCENE_NAME = "StartMenuScene";
    public static readonly string GAME_SETUP_SCENE_NAME = "GameSetupScene";
    public static readonly string LEVEL_EDITOR_SCENE_NAME = "LevelEditorScene";

    public GameObject cameraPrefab;

    /// <summary>
    /// Other code sizes per-player arrays by this count.
    /// </summary>
    public int maxPlayerCount = 4;
    [SerializeField]
    private GameObject _playerParent;
    public GameObject PlayerParent
    {
        get 
        {
            // With no holder assigned in the inspector, an empty one is made on first read and
            // kept across scene loads.
            if (_playerParent == null)
            {
                _playerParent = new GameObject("PlayerHolder");
                DontDestroyOnLoad(_playerParent);
            }
            return _playerParent; 
        }
    }

	public float controllerAxisButtonDeadZone = 0.1f;

    /// <summary>
    /// World size of one level block; inverseBlockSize below is derived from it.
    /// </summary>
    public Vector3 blockSize = new Vector3(2,2,2);
	public float killboxLowerBorder = 15;
    public float killboxHorizontalBorder = 30;
    public float killboxUpperBorder = 45;

    [SerializeField]
    private bool _friendlyFire;

    /// <summary>
    /// Read-only at runtime; only the serialized value sets it.
    /// </summary>
    public bool FriendlyFire
    {
        get { return _friendlyFire; }
    }

    [SerializeField]
    private bool _canBlockAlliedShots = true;

    public bool CanBlockAlliedShots
    {
        get { return _canBlockAlliedShots; }
    }

    public uint startingLivesFFA = 50;

    public float countdownTimeInterval = 1.2f;
    public Sprite[] countdownImages;

    public FloatyTuple playerDeathCtrlVib;
    public FloatyTuple playerSpawnCtrlVib;
    public FloatyTuple chargedShotCtrlVib;
    public FloatyTuple blockCtrlVib;
    public FloatyTuple onHitCtrlVib;
    public FloatyTuple onHitByBallCtrlVib;
    public FloatyTuple onHitByBombCtrlVib;
    public FloatyTuple onHitByAnchorCtrlVib;
    public FloatyTuple onFingerSteppedCtrlVib;
    public FloatyTuple onFinishChargeCtrlVib;
    public FloatyPair whileChargedCtrlVib;
    public FloatyPair whileShotBlockedCtrlVib;
    public FloatyPair whileBallBlockedCtrlVib;

    public float playerRaycastRange = 0.25f;
    public float playerMaxRaycast = 2;
    public float playerDeathCamShakeDuration = 0.35f;
    public float playerDeathCamShakeIntensity = 5;
    public float playerCShotCamShakeDuration = 0.2f;
    public float playerCShotCamShakeIntensity = 3;
    public float playerShotCamShakeDuration = 0.1f;
    public float playerShotCamShakeIntensity = 3;
    public float resetAttackerTime = 2;
    public float specialIdleMinWaitTime = 8;
    public float specialIdleMaxWaitTime = 12;
    public float shotLiftForce = 1;
    public float playerGracePeriod = 0.1f;
    public float playerPlayerForce = 250;

    public float superChargeUiShakeDuration= 10;
    public float barShakeDuration = 1;
    public float followUISChargeShakeIntensity = 0.1f;

    public float followUIShotShakeIntensity = 0.1f;
    public float followUIShotShakeDuration = 0.1f;

    public float followUIChargedShotShakeIntensity = 0.1f;
    public float followUIChargedShotShakeDuration = 0.1f;

    public float superCollisionRadius = 10;
    public float superCollisionForce = 6000;

    public int keyboardControllerIndex = 1;

    public float anchorDuration = 4;

    public float footballResetSpeedTreshold = 10;
    public float playerStepSoundDelay = 0.25f;
    public float characterImmortalityRendererBlinkTimer = 1;

    public float smokeTrailForceTreshold;

    public CharacterStats littleBoiData;
    public CharacterStats bigManData;

    [SerializeField]
    private string[] menuMusic;

    public GameObject[] playerPrefabs;


    public float minSpawnTime;
    public float maxSpawnTime;
    public BasePickupClass[] pickupPrefabs;
    public float pickupEnergyValue;

    public GameObject InGameGuiPrefab;
    public Color selectedMenuButtonColor;
    public Color normalMenuButtonColor;
    public Color disabledMenuButtonColor;



    public float respawnImmortalityTime = 10;
    public float respawnDelay = 0.2f;


    public float bombPowerupFuseTime;
    public float bombPowerupExplosionForce;
    public float bombPowerupExplosionRadius;
    public float bombPowerupSHDuration;
    public float bombPowerupSHIntensity;

    public float anchorShockWaveRadius;
    public float anchorShockWaveBaseForce;

    public float footballMaxForce;
    public float footballMaxSpeed;

    public GameObject airBurstCollisionPrefab;

    public GameObject spawnArrowPrefab;
    public Sprite[] charOutofScreenArrows;

    public string[] countdownSounds;
    public string goSound;

    public float landingCloudSpeedTreshold = 2;
    public float landingCloudAngleTreshold = 70;
    public float respawnTime;


    public GameObject landingCloudPrefab;
    public GameObject playerHitPrefab;
    public float playerHitCooldown = 2;
    public GameObject playerJumpPrefab;
    public GameObject playerDJumpPrefab;
    public Sprite aButton;

    public GameObject postGameScreenPrefab;

    [SerializeField]
    private Sprite _whiteBSInGameGUI;
    [SerializeField]
    private Sprite _blackBSInGameGUI;
    /// <summary>
    /// Red maps to the black sprite and blue to the white one; any other team, such as NO_TEAM,
    /// throws ArgumentException.
    /// </summary>
    public Sprite getInGameGUIBS(Team team_)
    {
        switch(team_)
        {
            case (Team.RED_TEAM):
                return _blackBSInGameGUI;
            case (Team.BLUE_TEAM):
                return _whiteBSInGameGUI;
            default:
                throw new System.ArgumentException();
        }
    }

    [SerializeField]
    public Color[] respawnCloudColors;

	public CharacterStats getCharacterData(int index_)
	{
		// Indexes 0 and 1 return the two serialized stat sets. Any other index gets a fresh
		// CharacterStats with default field values on each call.
		if(index_ == 0)
		{
			return littleBoiData;
		}
		else if(index_ == 1)
		{
			return bigManData;
		}
		return new CharacterStats();
	}

    public string getMenuMusic()
    {
        string retVal = string.Empty;
        int menuMusicAmount = menuMusic.Length;
        // An empty list yields an empty string. Otherwise the int overload of Random.Range
        // excludes its maximum, so each track can be picked.
        if (menuMusicAmount > 0)
        {
            retVal = menuMusic[Random.Range(0, menuMusicAmount)];
        }
        return retVal;
    }

    [SerializeField]
    private string _teamWhiteGearMaterialFolderName;
    [SerializeField]
    private string _teamBlackGearMaterialFolderName;
    public string getGearMaterialFolderName(Team team_)
    {
        // Same team mapping as getInGameGUIBS: red uses the black folder and blue the white one.
        switch (team_)
        {
            case Team.RED_TEAM:
                return _teamBlackGearMaterialFolderName;
            case Team.BLUE_TEAM:
                return _teamWhiteGearMaterialFolderName;
            default:
                throw new System.ArgumentException("team args must be either red team or blue team, it was: " + team_);
        }
    }

    public Vector3 inverseBlockSize
    {
        // Component-wise reciprocal: the default (2, 2, 2) gives (0.5, 0.5, 0.5). Float division
        // by a zero component gives infinity rather than throwing.
        get { return new Vector3(1 / blockSize.x, 1 / blockSize.y, 1 / blockSize.z); }
    }

    private static GlobalVariables gvInstance;
    public static GlobalVariables instance
    {
        get
        {
            // On first access the instance is created from the prefab at
            // GlobalVariables/GlobalVariables. Renaming drops the "(Clone)" suffix that Unity adds
            // to instantiated objects.
            if (gvInstance == null)
            {
                gvInstance = Instantiate(Resources.Load<GameObject>("GlobalVariables/GlobalVariables")).GetComponent<GlobalVariables>();
                gvInstance.name = "GlobalVariables";
            }
            return gvInstance;
        }

    }
    void Awake()
    {
        // Marks the serialized holder to persist; a holder created later by PlayerParent is marked
        // there instead.
        DontDestroyOnLoad(_playerParent);
    }

    void Start () 
	{
	    // An object created by the instance getter finds itself here, because the getter assigns
	    // gvInstance right after Instantiate and Start runs later. A copy loaded with a scene
	    // after that is destroyed.
	    if(gvInstance == null)
        {
            gvInstance = this;
        }
        else if (gvInstance != this)
        {
            Destroy(gameObject);
        }
        // Also runs on a copy being destroyed, since Destroy takes effect at the end of the frame.
        DontDestroyOnLoad(gameObject);
    }
}
