/*
 * Runs one match on a level built from blocks grouped into islands, and also edits that block
 * layout. The caller must call set with the game data and GUI before Start runs. Start then
 * registers the level as the static Instance, picks the gamemode, loads block prefabs, the
 * environment and the islands, places each player on a spawn block, wires up the GUI counters and
 * timer, and starts the countdown. When the countdown ends, input is enabled and listeners for the
 * score and life limits are added. Until gameOver cancels them, repeating calls remove players and
 * loose objects that leave the kill border; rematch sets up the same players again.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using MyUI;
using System;
using Gameplay;
using System.Linq;
using Gameplay.Gamemodes;
using Gameplay.Gamemodes.KingOfTheHill;
using Gameplay.Gamemodes.Nootball;
using MyInput;

public class LevelClass : MonoBehaviour
{
	#region private fields
	/// <summary>
	/// Backing field for Instance. The getter fills it lazily by a tag lookup and Start assigns it
	/// through the private setter.
	/// </summary>
	private static LevelClass CURRENT_LEVEL_INSTANCE;
	/// <summary>
	/// spawnPickup uses 2 seconds instead when this is zero or negative.
	/// </summary>
	public float pickupLifeTime;
	[SerializeField]
	private GamemodeType[] _supportedGamemodes = new GamemodeType[]{GamemodeType.DEATHMATCH, GamemodeType.KING_OF_THE_HILL};
	[SerializeField]
	private string _standardLevelInfo = "Custom Level";
	[SerializeField]
	private List<BaseBlockClass> _allLevelBlocks = new List<BaseBlockClass>();
	[SerializeField]
	private ThemeData _environmentData;
	[SerializeField]
	private GameObject _environmentInstance;
	private TimerClass _timer;
	private GameObject _gui;
	/// <summary>
	/// Found by tag in Start, so getTeamScore and increaseTeamScore need Start to have run first.
	/// </summary>
	MyUI.NumberHolderClass _blueTeamScoreCounter;
	MyUI.NumberHolderClass _redTeamScoreCounter;

	/// <summary>
	/// Chosen by setExtremeBlocks and read by getWorldKillBorder; they stay null until Start
	/// reaches setExtremeBlocks.
	/// </summary>
	private BaseBlockClass lowestBlock;
	private BaseBlockClass higestBlock;
	private BaseBlockClass rightmostBlock;
	private BaseBlockClass leftmostBlock;

	private Sprite _screenShot;
	#endregion

	public bool isCustom;
	public Vector3 initialCameraOffset = new Vector3(0, 5, -15);
	public List<BaseIslandClass> Islands = new List<BaseIslandClass>();
	/// <summary>
	/// Found or created in Awake; blocks detached from islands are reparented here.
	/// </summary>
	public Transform looseBlocksParent;
	public PlayerClass[] players;

	#region level-defining events
	PlayerEvent _onHotJoin = new PlayerEvent();
	PlayerEvent _onPlayerSpawn = new PlayerEvent();
	PlayerEvent _onPlayerDied = new PlayerEvent();
	TeamEvent _onTeamScoreUpdated = new TeamEvent();
	/// <summary>
	/// Invoked on every Update; Start adds checkHotjoin to it while free spawn points remain.
	/// </summary>
	UnityEvent _onUpdate = new UnityEvent();
	#endregion

	/// <summary>
	/// Static, so listeners added through addLevelInstanceUpdateListener outlive any one level; it
	/// fires whenever the Instance setter assigns.
	/// </summary>
	private static UnityEvent ON_LEVEL_INSTANCE_UPDATED = new UnityEvent();
	private Gamemode _gamemode;

	#region properties
	[HideInInspector]
	public List<GameObject> looseObjects = new List<GameObject>();
	/// <summary>
	/// Static counter, only incremented (in createNewIsland&lt;T&gt;), so it keeps counting across
	/// levels.
	/// </summary>
	public static int islandCreations = 0;

    /// <summary>
    /// When nothing is cached, the getter searches for an object tagged "Level" and caches its
    /// LevelClass; it returns null if there is none. The setter also notifies the static listeners.
    /// </summary>
    public static LevelClass Instance
    {
        get
        {
            if (CURRENT_LEVEL_INSTANCE == null)
            {
                GameObject instanceGO = GameObject.FindGameObjectWithTag ("Level");
                if (instanceGO != null) {
                    CURRENT_LEVEL_INSTANCE = instanceGO.GetComponent<LevelClass>();
                }
            }
            return CURRENT_LEVEL_INSTANCE;
        }
        private set {
            CURRENT_LEVEL_INSTANCE = value;
            ON_LEVEL_INSTANCE_UPDATED.Invoke();
        }
    }

	public static void addLevelInstanceUpdateListener(UnityAction a_)
	{
		ON_LEVEL_INSTANCE_UPDATED.AddListener(a_);
	}

	public static void removeLevelInstanceUpdateListener(UnityAction a_)
	{
		ON_LEVEL_INSTANCE_UPDATED.RemoveListener(a_);
	}

	public Transform islandParent {
		get;
		private set;
	}

	public GameStatus Status {
		get;
		set;
	}

	public GamemodeType[] SupportedGamemodes {
		get {
			return _supportedGamemodes;
		}
	}

	private void setSupportedGamemodes(params GamemodeType[] newSupportedGamemodes)
	{
		_supportedGamemodes = newSupportedGamemodes;
	}

	/// <summary>
	/// Refreshes the block cache first. A level with any goal post block supports only Nootball.
	/// Otherwise, if no island has a standable surface, the array becomes one element holding
	/// GamemodeType's default (zero) value. In every other case the current array is kept.
	/// </summary>
	public void setSupportedGamemodes()
	{
		updateLocalBlockReferences();
		if (_allLevelBlocks.Any(x => x.typeOfBlock == BlockType.GOAL_POST))
		{
			setSupportedGamemodes(GamemodeType.NOOTBALL);
		}
		else if (!Islands.Any(x => x.hasStandableSurface()))
		{
			setSupportedGamemodes(new GamemodeType[1]);
		}
	}

	public ThemeData EnvironmentData
    {
        get { return _environmentData; }
        set {
            _environmentData = value;
        }
    }

    public GameObject Environment
    {
        get { return _environmentInstance; }
    }

    /// <summary>
    /// Stores the theme and rebuilds the background at once.
    /// </summary>
    public void setEnvironment(ThemeData prefab_)
    {
        _environmentData = prefab_;
        updateEnvironment();
    }

    /// <summary>
    /// Needs _environmentData to be set. Unity's Destroy takes effect at the end of the frame, so
    /// the old and new backgrounds both exist until then. The new one is parented at the level's
    /// origin with no rotation.
    /// </summary>
    public void updateEnvironment()
    {
        if (_environmentInstance != null) {
            Destroy(_environmentInstance);
        }
        _environmentInstance = Instantiate(_environmentData.BackgroundPrefab);
        _environmentInstance.transform.SetParent(transform);
        _environmentInstance.transform.localPosition = Vector3.zero;
		_environmentInstance.transform.localRotation = Quaternion.identity;
        _environmentInstance.name = "Environment - " + _environmentData.BackgroundPrefab.name;
    }

	public GameObject GUI {
		get {
			return _gui;
		}
	}

	/// <summary>
	/// Returns null for any team other than red or blue.
	/// </summary>
	private NumberHolderClass getTeamScoreCounter(Team team_)
	{
		switch (team_)
		{
			case Team.RED_TEAM:
				return _redTeamScoreCounter;
			case Team.BLUE_TEAM:
				return _blueTeamScoreCounter;
			default:
				return null;
		}
	}

	/// <summary>
	/// Filled in Start from the GUI; killPlayer and onGameoverEnd use it to track players.
	/// </summary>
	public OSArrowController OSArrowController {
		get;
		private set;
	}
	#endregion

	#region level size & dimension methods
	/// <summary>
	/// Turns the extreme block indices into world units and pads the rectangle by the configured
	/// killbox borders. The extreme blocks come from setExtremeBlocks, which must run before the
	/// first call. For example, with block size 2, a leftmost x index of -5 and a horizontal border
	/// of 3, minX is -10 - 3 = -13.
	/// </summary>
	public Rect getWorldKillBorder()
	{
		Vector3 blockSize = GlobalVariables.instance.blockSize;
		float minX = ((leftmostBlock.indexInLevel.x * blockSize.x) - GlobalVariables.instance.killboxHorizontalBorder);
		float minY = ((lowestBlock.indexInLevel.y * blockSize.y) - GlobalVariables.instance.killboxLowerBorder);
		// The right padding equals the left padding. Continuing the example: with a rightmost x
		// index of 5, width = 10 - (-13) + 3 = 26, so the rectangle spans -13 to 13.
		float width = (rightmostBlock.indexInLevel.x * blockSize.x) - minX + GlobalVariables.instance.killboxHorizontalBorder;
		float height = (higestBlock.indexInLevel.y * blockSize.y) - minY + GlobalVariables.instance.killboxUpperBorder;
		return new Rect(minX, minY, width, height);
	}
	#endregion

	public string LevelInfo
    {
        get { return _standardLevelInfo; }
    }

	/// <summary>
	/// Lazy: if loading fails, _screenShot stays null and every later access tries to load again.
	/// </summary>
	public Sprite levelScreenShot
	{
		get
		{
			if (_screenShot == null)
			{
				loadScreenshot();
			}
			return _screenShot;
		}
	}

	/// <summary>
	/// Custom levels read a PNG from disk under the custom level folder, named after this object.
	/// Standard levels load from Resources, where the path has no file extension. The custom branch
	/// always creates a texture first, so the null check below only applies to the Resources
	/// branch; File.ReadAllBytes throws if the file is missing.
	/// </summary>
	public void loadScreenshot()
	{
		Texture2D texture = null;
		string screenShotPath = string.Empty;
		if (isCustom)
		{
			texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
			screenShotPath = LevelPoolClass.Instance.customLevelsAbsolutePath + name + "/" + LevelPoolClass.LEVEL_SCREENSHOT_FILE_NAME + ".png";
			byte[] fileData = System.IO.File.ReadAllBytes(screenShotPath);
			texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
		}
		else
		{
			screenShotPath = LevelPoolClass.Instance.standardLevelResourcesFolderPath + name + "/" + LevelPoolClass.LEVEL_SCREENSHOT_FILE_NAME;
			texture = Resources.Load<Texture2D>(screenShotPath);
		}
		if (texture == null)
		{
			Debug.Log("did not load texture for level " + name + " at path: \"" + screenShotPath + "\"" + (isCustom?"(Custom Level)":"(Standard Level)"));
			return;
		}
		// The sprite covers the whole loaded texture and pivots at its centre.
		_screenShot = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	public bool isDirty {get; set;}

	/// <summary>
	/// Static, shared by all levels; loadBlockPrefabs rebuilds it.
	/// </summary>
	public static Dictionary<BlockType, GameObject> blockPrefabs { get; private set; }

	public static bool blockPrefabsLoaded
	{
		// Checks only that the key exists; the stored prefab can still be null if Resources found
		// nothing.
		get { return blockPrefabs != null && blockPrefabs.ContainsKey(BlockType.BASE_BLOCK); }
	}

	/// <summary>
	/// Builds a new list from the children of looseBlocksParent on every access.
	/// </summary>
	public List<BaseBlockClass> looseBlocks
	{
		get { return looseBlocksParent.GetComponentsInChildren<BaseBlockClass>().ToList(); }
	}

	/// <summary>
	/// Clears and refills the cache from each island's block list, in island order.
	/// </summary>
	public void updateLocalBlockReferences()
	{
		_allLevelBlocks.Clear();
		Islands.ForEach(islandIt => _allLevelBlocks.AddRange(islandIt.blocks));
	}

	public BaseBlockClass[] getLevelBlocks()
	{
		return _allLevelBlocks.ToArray();
	}

	public Gamemode GameMode
	{
		get
		{
			return _gamemode;
		}
	}

	public GameData gameData
	{
		get; private set;
	}

	/// <summary>
	/// Lazy query over the slot array that skips empty slots, so it reflects the array at the
	/// moment it is enumerated.
	/// </summary>
	public IEnumerable<PlayerClass> activePlayers
	{
		get
		{
			return players.Where(x => x != null);
		}
	}

	/// <summary>
	/// Highest Points first; ties keep slot order, since OrderByDescending is stable.
	/// </summary>
	public IEnumerable<PlayerClass> getPlayersOrderedByScore()
	{
		return activePlayers.OrderByDescending(x => x.statistics.Points);
	}

	public IEnumerable<PlayerClass> getPlayersOrderedByPlacement()
	{
		// With limited lives, players who died later rank higher. Players alike by time of death,
		// such as all those still alive, are ranked by points and not left in slot order.
		if (gameData.startingLives > 0)
		{
			return activePlayers.OrderByDescending(x => x.statistics.getTimeOfDeath()).ThenByDescending(x => x.statistics.Points);
		}
		return getPlayersOrderedByScore();
	}

	/// <summary>
	/// Throws ArgumentException for NO_TEAM or any other team.
	/// </summary>
	public float getTeamScore(Team team_)
	{
		switch (team_)
		{
		case Team.RED_TEAM:
			return _redTeamScoreCounter.getValue();
		case Team.BLUE_TEAM:
			return _blueTeamScoreCounter.getValue();
		default:
			throw new ArgumentException("cannot get score for team other than blue and red team. team args is: " + team_);
		}
	}

	/// <summary>
	/// Adds to the team counter, then fires _onTeamScoreUpdated. When a score limit is set, that
	/// event can reach checkAndHandleGOByScore and end the game. The crown update still runs
	/// afterwards.
	/// </summary>
	public void increaseTeamScore(Team team_, float score_)
	{
		switch (team_)
		{
			case Team.RED_TEAM:
				_redTeamScoreCounter.increaseValue(score_);
				break;
			case Team.BLUE_TEAM:
				_blueTeamScoreCounter.increaseValue(score_);
				break;
			default:
				throw new ArgumentException("cannot set score for team other than blue and red team. team args is: " + team_);
		}

		_onTeamScoreUpdated.Invoke(team_);

		GameMode.UpdateCrownOwnerShip();
	}

	/// <summary>
	/// Wraps _statistics, which Start and rematch rebuild from the players' statistics.
	/// </summary>
	public GameStatistics gameStats
	{
		get { return _statistics; }
		set { _statistics = value; }
	}

	#region eventchecking
    public void addPlayerHotJoinListener(UnityAction<PlayerClass> func_)
    {
        _onHotJoin.AddListener(func_);
    }
    public void removePlayerHotJoinListener(UnityAction<PlayerClass> func_)
    {
        _onHotJoin.RemoveListener(func_);
    }
    public void addPlayerSpawnListener(UnityAction<PlayerClass> func_)
    {
        _onPlayerSpawn.AddListener(func_);
    }
    public void removePlayerSpawnListener(UnityAction<PlayerClass> func_)
    {
        _onPlayerSpawn.RemoveListener(func_);
    }
	/// <summary>
	/// Null slots are skipped, so the array only holds spawned players of that team.
	/// </summary>
	public PlayerClass[] playersOfTeam(Team team_)
	{
		return players.Where(x => x != null && x.playerData.team == team_).ToArray();
	}
	public void addPlayerDeathListener(UnityAction<PlayerClass> func_)
	{
		_onPlayerDied.AddListener(func_);
	}
	public void removePlayerDeathListener(UnityAction<PlayerClass> func_)
	{
		_onPlayerDied.RemoveListener(func_);
	}
	#endregion

	/// <summary>
	/// Filters by block type and then casts with as, so a SPAWN_POINT block that is not a
	/// SpawnBlockClass comes back as null.
	/// </summary>
	public IEnumerable<SpawnBlockClass> getAllSpawns()
	{
		return _allLevelBlocks.Where(x => x.typeOfBlock == BlockType.SPAWN_POINT).Select(x => x as SpawnBlockClass);
	}

	public IEnumerable<SpawnBlockClass> getAllSpawns(Team team_)
	{
		return getAllSpawns().Where(x => x.TeamTag == team_);
	}

	/// <summary>
	/// Throws if the level has no spawns at all. The fallback order is the team's own spawns, then
	/// NO_TEAM spawns (only when a real team was asked for), then every spawn. For example, a red
	/// player on a level with two neutral spawns and no red ones gets the two neutral spawns. A
	/// NO_TEAM request on a level with only team spawns gets all of them.
	/// </summary>
	public IEnumerable<SpawnBlockClass> getSpawnPointsEnsureNotEmpty(Team team_)
	{
		var spawns = getAllSpawns();
		if (spawns.Count() == 0)
		{
			throw new Exception("level contains no spawnpoints");
		}
		var spawnsOfTeam = spawns.Where(x => x.TeamTag == team_);
		if (spawnsOfTeam.Count() != 0)
		{
			return spawnsOfTeam;
		}

		if (team_ != Team.NO_TEAM)
		{
			spawnsOfTeam = spawns.Where(x => x.TeamTag == Team.NO_TEAM);
			if (spawnsOfTeam.Count() != 0)
			{
				return spawnsOfTeam;
			}
		}

		return spawns;
	}

	public IEnumerable<PickupSpawnBlockClass> getPickupSpawnPoints()
	{
		return _allLevelBlocks.Where(x => x.typeOfBlock == BlockType.PICKUP_SPAWN_POINT).Select(x => x as PickupSpawnBlockClass);
	}

	/// <summary>
	/// A spawn point is marked occupied by spawnPickup's call to Use; only points that are not
	/// occupied are returned.
	/// </summary>
	public PickupSpawnBlockClass[] getAvailablePickupSpawnPoints()
	{
		return getPickupSpawnPoints().Where(x => !x.IsOccupied).ToArray();
	}

	#region built-in methods
	/// <summary>
	/// Runs before Start, so islandParent exists by the time loadIslandsInLevel or createNewIsland
	/// need it. Each container is made only when no child of that name exists.
	/// </summary>
	public void Awake()
    {
		looseBlocksParent = transform.FindChild("LooseBlocks");
		if (looseBlocksParent == null)
		{
			GameObject looseBlocksObj = new GameObject("LooseBlocks");
			looseBlocksObj.transform.SetParent(this.transform);
			looseBlocksObj.transform.SetAsFirstSibling();
			looseBlocksObj.transform.localPosition = Vector3.zero;
			looseBlocksObj.transform.localRotation = Quaternion.identity;
			looseBlocksParent = looseBlocksObj.transform;
		}

		islandParent = transform.FindChild("IslandParent");
		if (islandParent == null)
		{
			GameObject islandParentObj = new GameObject("IslandParent");
			islandParentObj.transform.SetParent(this.transform);
			islandParentObj.transform.SetAsFirstSibling();
			islandParentObj.transform.localPosition = Vector3.zero;
			islandParentObj.transform.localRotation = Quaternion.identity;
			islandParent = islandParentObj.transform;
		}
	}


	/// <summary>
	/// Must be called before Start, which reads gameData and _gui right away.
	/// </summary>
	public void set(GameData data_, GameObject gui_)
	{
		gameData = data_;
		_gui = gui_;
	}

	[SerializeField]
	private GameStatistics _statistics;

	/// <summary>
	/// Sound instance started in OnCountDownEnd.
	/// </summary>
	private FMOD.Studio.EventInstance _ambience;
	/// <summary>
	/// Slot i holds the input for controller i + 1 while no player uses it, and null once that
	/// controller is claimed.
	/// </summary>
	private InputClass[] _looseControllers;

	/// <summary>
	/// A coroutine, so that it can wait one frame for gameData.levelPrefab. The order matters: the
	/// camera, Instance and gamemode come first, then prefabs, environment and islands, then
	/// players, GUI and timer. The kill border and repeating kill checks come next, and the
	/// countdown comes last.
	/// </summary>
	IEnumerator Start ()
    {
		Status = GameStatus.STARTING;
		updateLocalBlockReferences();
		#region sanity
		// The old camera is removed immediately rather than at the end of the frame, so it is gone
		// before this method next asks for the main camera.
		if (Camera.main.GetComponent<CameraController>() == null)
		{
			Instantiate(GlobalVariables.instance.cameraPrefab, Camera.main.transform.position, Camera.main.transform.rotation);
			DestroyImmediate(Camera.main.gameObject);
		}
		// The Instance getter may find this same object by tag, so only a different level counts
		// as a clash. Debug.Break pauses the editor and yield break stops the setup.
		if (Instance != null && Instance != this)
        {
			Debug.LogError("something went wrong, there were two levels at once!?? first level name: "+Instance.gameObject.name+" second level name: "+gameObject.name);
            Debug.Break();
			yield break;
        }
		#endregion

		// Assigning through the setter fires the static instance-updated listeners.
		Instance = this;
		OSArrowController = _gui.GetComponentInChildren<OSArrowController>();
		// For any other mode type, _gamemode stays null and the next line throws.
		switch (gameData.gameModeType) {
			case GamemodeType.DEATHMATCH:
				_gamemode = Gamemode.getGamemodeInstance<DeathmatchGamemode>(gameData.gameModeType);
				break;
			case GamemodeType.KING_OF_THE_HILL:
				_gamemode = Gamemode.getGamemodeInstance<KingoftheHillGamemode>(gameData.gameModeType);
				break;
			case GamemodeType.NOOTBALL:
				_gamemode = Gamemode.getGamemodeInstance<NootballGamemode>(gameData.gameModeType);
				break;

			default:
				break;
		}
		// The gamemode gets spawnPickup as its way to place pickups.
		_gamemode.set(spawnPickup);
		loadBlockPrefabs();
		updateEnvironment();
		loadIslandsInLevel();
		// Spawn markers stay in the level but are not drawn during play.
		hideBlocksOfType(new BlockType[]{BlockType.PICKUP_SPAWN_POINT, BlockType.SPAWN_POINT}, true);
		// Only logs if the prefab is still unset after one frame; setup carries on.
		if (gameData.levelPrefab == null)
		{
			yield return new WaitForEndOfFrame();
			if (gameData.levelPrefab == null)
			{
				Debug.LogError("did not set levelclass this frame, sum tin wong");
			}
		}
		// Only a warning. Later the spawn choice falls back to any unused spawn, and First throws
		// once none remain.
		if (getAllSpawns().Count() < gameData.playerCount)
		{
			Debug.LogWarning("want more players than there are spawnpoints. pls no (spawnpoint count: " + getAllSpawns().Count() + " and playercount: " + gameData.playerCount +")");
		}
		_gamemode.OnGameInit();

		InGameGuiController[] playerUIs = _gui.GetComponentsInChildren<InGameGuiController>();
		if (playerUIs.Length < gameData.playerCount)
		{
			Debug.LogError("there is less than one ui per player!");
		}
		List<SpawnBlockClass> usedSpawnPoints = new List<SpawnBlockClass>();
		// SpawnPlayer writes each player to slot playerIndex - 1, and empty slots stay null.
		players = new PlayerClass[GlobalVariables.instance.maxPlayerCount];
		for (int i = 0; i < GlobalVariables.instance.maxPlayerCount; ++i)
		{
			GameData.PlayerData data = gameData.playerData[i];
			if (data == null) { continue; }
			
			// The player is spawned inactive, so it is moved to its spawn point before it appears.
			PlayerClass player = SpawnPlayer(data, playerUIs[i], null, false);
			player.setImmortal(GlobalVariables.instance.respawnImmortalityTime);
			player.playerGUI.set(gameData.startingLives, data, gameData.winCondition);
			// Each player takes the first team spawn not yet used this round. The list falls back
			// to NO_TEAM spawns and then to all spawns; once every candidate is used, any free
			// spawn (First alone would throw, e.g. in a free-for-all on a level with team spawns).
			SpawnBlockClass spawnPointToUse = getSpawnPointsEnsureNotEmpty(data.team)
												.Except(usedSpawnPoints)
													.FirstOrDefault() ?? getAllSpawns().Except(usedSpawnPoints).First();

			usedSpawnPoints.Add(spawnPointToUse);
			player.transform.position = spawnPointToUse.transform.position;
			player.gameObject.SetActive(true);
		}

		//set up input controllers for loose coop
		_looseControllers = new InputClass[GlobalVariables.instance.maxPlayerCount];
		// Controller indices are 1-based, which is why slot i tests i + 1.
		List<int> claimedControllers = activePlayers.Select(x => x.InputInstance.controllerIndex).ToList();
		for (int i = 0; i < _looseControllers.Length; ++i)
		{
			if (!claimedControllers.Contains(i + 1))
			{
				_looseControllers[i] = InputClass.GetInputInstance(i + 1); 
			}
			else
			{
				_looseControllers[i] = null;
			}
		}


		_gui.GetComponent<GuiSpacingScript>().positionGuis();
		
		//start looking for loose coop players
		if (gameData.playerCount < getAllSpawns().Count())
		{
			// Hot joining is only checked while there are more spawns than players; checkHotjoin
			// removes itself once they match.
			_onUpdate.AddListener(checkHotjoin);
		}

		// The array follows the player slots, with null for empty ones.
		_statistics = new GameStatistics(players.Select(x => x == null ? null : x.statistics).ToArray());


		//setup team score displays
		NumberHolderClass[] numberHolders = _gui.GetComponentsInChildren<MyUI.NumberHolderClass>();
		#region _redTeamScoreCounter
		{
			// First throws if the GUI has no counter with this tag.
			_redTeamScoreCounter = numberHolders.First(x => x.CompareTag("RedTeamScoreCounter"));
		}
		#endregion
		#region _blueTeamScoreCounter
		{
			_blueTeamScoreCounter = numberHolders.First(x => x.CompareTag("BlueTeamScoreCounter"));
		}
		#endregion

		if (gameData.teamsEnabled) {
			_redTeamScoreCounter.setValue(0);
			_blueTeamScoreCounter.setValue(0);
		} else {
			// Without teams, the object three levels above the red counter is hidden.
			_redTeamScoreCounter.transform.parent.parent.parent.gameObject.SetActive(false);
		}
		//setup ui joinprompt thingy
		InGameGuiController firstEmptyUI = playerUIs.FirstOrDefault(x => !x.isClaimed);
		// Only the first unclaimed UI shows the join prompt; hotJoin moves the prompt on.
		if (firstEmptyUI != null)
		{
			firstEmptyUI.displayJoinPrompt(true);
		}

		#region timer set
		// Timers tagged "Gamemode" are switched off. Any other timer becomes the match timer; with
		// several, the last one found wins, and with none the setTime call below throws.
		TimerClass[] timers = _gui.GetComponentsInChildren<TimerClass>();
		foreach (TimerClass timer in timers) {
			if (!timer.CompareTag("Gamemode")) {
				_timer = timer;
			} else {
				timer.gameObject.SetActive(false);
			}
		}
		// Converts minutes to seconds, e.g. 3 becomes 180. A starting time of zero or less passes
		// -1.
		_timer.setTime(gameData.startingTime > 0 ? gameData.startingTime * 60.0f : -1);
		_timer.timerExpiresCallback.AddListener(timeOut);
		#endregion

		CameraController camCont = Camera.main.GetComponent<CameraController>();
		camCont.enabled = true;
		camCont.set(this);

		// Must run before the first killFallenPlayers, which the repeats below start one second
		// later and then run every 0.2 seconds. They are named by string, so renaming either
		// method stops them silently.
		setExtremeBlocks();

		InvokeRepeating("killFallenPlayers", 1f, 0.2f);
		InvokeRepeating("killFallenObjects", 1f, 0.2f);
		startCountDown();
	}

	/// <summary>
	/// Stops the timer and music and disables every player's input. OnCountDownEnd undoes this when
	/// the countdown fires.
	/// </summary>
	private void startCountDown()
	{
		_timer.isTicking = false;
		AudioManager.instance.stopAllMusic();
		float startTime = Time.time;
		foreach (PlayerClass it in activePlayers) {
			it.InputInstance.enableInput = false;
		}
		var countDown = _gui.GetComponentInChildren<CountDownClass>();
		if (countDown != null)
		{
			countDown.OnCountDownEnd.AddListener(OnCountDownEnd);
			countDown.startTimer();
		}
		else
		{
			Debug.LogError("no countdown");
		}
	}

	/// <summary>
	/// Removes itself first so that a rematch's countdown does not call it twice. It then enables
	/// input, starts music and ambience, and starts the gamemode and timer. Listeners for the score
	/// limit or the life limit are only added when that limit is above zero; Status becomes RUNNING
	/// last.
	/// </summary>
	private void OnCountDownEnd()
	{
		CountDownClass countDown = _gui.GetComponentInChildren<CountDownClass>();
		if (countDown != null)
		{
			countDown.OnCountDownEnd.RemoveListener(OnCountDownEnd);
		}
		foreach (PlayerClass it in activePlayers) 
		{
			it.InputInstance.enableInput = true;
		}
		AudioManager.instance.playMusic(_environmentData.MusicEventPath);
		_ambience = AudioManager.instance.playSound(_environmentData.AmbienceEventPath);
		_gamemode.OnGameStart();
		_timer.isTicking = true;

		if (gameData.scoreLimit > 0)
		{
			if (gameData.teamsEnabled)
			{
				_onTeamScoreUpdated.AddListener(checkAndHandleGOByScore);
				// With teams on, team scores are checked through the team event, and only NO_TEAM
				// players get a check for their own score.
				foreach (PlayerClass it in activePlayers.Where(x => x.playerData.team == Team.NO_TEAM))
				{
					it.addPlayerScoreUpdateListener(checkAndHandleGOByScore);
				}
			}
			else
			{
				foreach (PlayerClass it in activePlayers)
				{
					it.addPlayerScoreUpdateListener(checkAndHandleGOByScore);
				}
			}
		}

		if (gameData.startingLives > 0)
		{
			_onPlayerDied.AddListener(checkAndHandleGOByLife);
		}
		
		Status = GameStatus.RUNNING;
	}

	/// <summary>
	/// The first player to reach the limit ends the game. All players' listeners are removed so it
	/// cannot end twice; the team listener is not touched here.
	/// </summary>
	public void checkAndHandleGOByScore(PlayerClass player_)
	{
		if (player_.statistics.Points >= gameData.scoreLimit)
		{
			foreach (PlayerClass it in activePlayers)
			{
				it.removePlayerScoreUpdateListener(checkAndHandleGOByScore);
			}
			gameOver(null, goToScoreScreen);
		}
	}

	/// <summary>
	/// Fires for the team whose score changed, e.g. a limit of 10 ends the game when that team's
	/// total reaches 10.
	/// </summary>
	public void checkAndHandleGOByScore(Team team_)
	{
		if (getTeamScore(team_) >= gameData.scoreLimit)
		{
			_onTeamScoreUpdated.RemoveListener(checkAndHandleGOByScore);
			gameOver(null, goToScoreScreen);
		}
	}

	/// <summary>
	/// Counts players who are alive or can still respawn. With more than one player the game ends
	/// when at most one is left; a lone player ends it only when none is left. With teams it also
	/// ends when either team has nobody left. For example, with three players of whom two are out
	/// of lives, one remains, 1 &lt;= 1, and the game ends. The winner passed on is the first
	/// player still alive, or null.
	/// </summary>
	public void checkAndHandleGOByLife(PlayerClass player_)
	{
		int playerNumberToStopGame = gameData.playerCount > 1 ? 1 : 0;
		PlayerClass[] livePlayers = activePlayers.Where(x => x.isAlive() || x.canRespawn()).ToArray();
		print("gobylife. liveplayers: " + livePlayers);
		livePlayers.ToList().ForEach(x => print("player " + x.playerData.playerIndex + ": " + x.name));
		int blueTeamPlayerCount = livePlayers.Count(x => x.playerData.team == Team.BLUE_TEAM);
		int redTeamPlayerCount = livePlayers.Count(x => x.playerData.team == Team.RED_TEAM);
		print("currently alive red team: " + redTeamPlayerCount + ", aliveblueteam: " + blueTeamPlayerCount);
		print(string.Empty);
		if (livePlayers.Length <= playerNumberToStopGame || (gameData.teamsEnabled && (blueTeamPlayerCount == 0 || redTeamPlayerCount == 0)))
		{
			_onPlayerDied.RemoveListener(checkAndHandleGOByLife);
			gameOver(activePlayers.FirstOrDefault(x => x.isAlive()), goToScoreScreen);
		}
	}

	/// <summary>
	/// Hooked to the match timer in Start.
	/// </summary>
	public void timeOut()
	{
		Debug.Log("timer expired, now it's game over!");
		gameOver(null, goToScoreScreen);
	}

	/// <summary>
	/// Toggles every renderer under each block whose type is listed; hidden_ false shows them
	/// again. The inner break stops once a block has matched one type.
	/// </summary>
	public void hideBlocksOfType(BlockType[] types_, bool hidden_ = true)
	{
		foreach (BaseBlockClass block in _allLevelBlocks)
		{
			foreach (BlockType type in types_)
			{
				if (block.typeOfBlock == type)
				{
					foreach (Renderer re in block.GetComponentsInChildren<Renderer>()) {
						re.enabled = !hidden_;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Needs at least one block, or indexing [0] throws. It compares world positions, keeps the
	/// first block on ties, and one block can be extreme in several directions.
	/// </summary>
	void setExtremeBlocks()
	{
		lowestBlock = _allLevelBlocks[0];
		higestBlock = _allLevelBlocks[0];
		leftmostBlock = _allLevelBlocks[0];
		rightmostBlock = _allLevelBlocks[0];
		foreach (BaseBlockClass block in _allLevelBlocks) {
			if (block.transform.position.y < lowestBlock.transform.position.y) {
				lowestBlock = block;
			}
			if (block.transform.position.y > higestBlock.transform.position.y) {
				higestBlock = block;
			}
			if (block.transform.position.x < leftmostBlock.transform.position.x) {
				leftmostBlock = block;
			}
			if (block.transform.position.x > rightmostBlock.transform.position.x) {
				rightmostBlock = block;
			}
		}
	}

	void OnDestroy()
	{
	}
	#endregion

	#region gamemode-specific events
	/// <summary>
	/// First throws if no pickup prefab stores the requested type. The spawn point is marked used
	/// for the same lifetime as the pickup.
	/// </summary>
	private void spawnPickup(PickupSpawnBlockClass spawnPoint_, BasePowerupClass.PowerupType type_)
	{
		GameObject newGO = Instantiate(GlobalVariables.instance.pickupPrefabs.First(x => x.StoredPowerup.type == type_).gameObject);
		newGO.layer = LayerMask.NameToLayer("Pickup");
		newGO.transform.SetParent(transform);
		newGO.transform.position = spawnPoint_.transform.position;
		float lifeTime = pickupLifeTime <= 0? 2f : pickupLifeTime;
		newGO.GetComponent<BasePickupClass>().set(lifeTime);
		spawnPoint_.Use(lifeTime);
	}
	#endregion

	#region player spawn / death
	/// <summary>
	/// Inactive players, such as ones waiting to respawn, are skipped, so they are not killed
	/// again.
	/// </summary>
	void killFallenPlayers()
	{
		Rect killBorder = getWorldKillBorder();

		foreach (PlayerClass player in activePlayers)
		{
			if (player.gameObject.activeSelf) {
				if (!killBorder.Contains(player.transform.position)) {
					killPlayer(player);
				}
			}
		}
	}

	/// <summary>
	/// Once the game is over, players are only killed and reported, never respawned. A player who
	/// can respawn is replaced by a new inactive PlayerClass that keeps the same GUI and
	/// statistics, and its Spawn is invoked after respawnTime. The old object is destroyed and a
	/// spawn arrow is created. A final death stores the time, which getPlayersOrderedByPlacement
	/// sorts on. _onPlayerDied fires in every case, so the life check sees each death.
	/// </summary>
	public void killPlayer(PlayerClass player_)
	{
		player_.kill(true);
		this.OSArrowController.removeTrackedObject(player_.playerData.playerIndex-1);
		if (this.Status != GameStatus.OVER)
		{
			if (player_.canRespawn())
			{
				player_.playerGUI.addToInventory(GlobalVariables.instance.aButton);
				PlayerClass newPlayerClass = SpawnPlayer(player_.playerData, player_.playerGUI, player_.statistics, false); // no extra call to "these guis are claimed" needed
				// give new player the stats of the old one
				newPlayerClass.statistics = player_.statistics;
				
				newPlayerClass.Invoke("Spawn", GlobalVariables.instance.respawnTime);
				Destroy(player_.gameObject);
				// The third viewport value is the distance from the camera; -z gives the z = 0
				// plane for a camera facing along +z.
				Vector3 screenMiddle = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, -Camera.main.transform.position.z));
				// create spawn arrow
				GameObject spawnArrowObj = Instantiate(GlobalVariables.instance.spawnArrowPrefab, screenMiddle, GlobalVariables.instance.spawnArrowPrefab.transform.rotation);
				SpawnArrowController spawnArrow = spawnArrowObj.GetComponent<SpawnArrowController>();
				newPlayerClass.setSpawnArrow(spawnArrow);
			}
			else
			{
				player_.statistics.setTimeOfDeath(Time.time);
			}
		}
		_onPlayerDied.Invoke(player_);
	}

	/// <summary>
	/// Picks the prefab by characterIndex and puts the player on layer "Player" plus its index,
	/// e.g. "Player2" for playerIndex 2. The facing uses the freshly created object's position,
	/// which is the prefab's, because callers move the player afterwards. The player is written
	/// into slot playerIndex - 1, replacing whatever was there, and _onPlayerSpawn fires.
	/// </summary>
	private PlayerClass SpawnPlayer(GameData.PlayerData data_, InGameGuiController UI_, PlayerStatistics statistics_, bool active_ = true)
	{
		GameObject prefabToInstantiate = GlobalVariables.instance.playerPrefabs[data_.characterIndex];

		GameObject spawnedPlayer = GameObject.Instantiate(prefabToInstantiate);
		spawnedPlayer.SetActive(active_);
		spawnedPlayer.name = "player " + data_.playerIndex + " (" + prefabToInstantiate.name + ")";
		spawnedPlayer.setLayerRecursively(LayerMask.NameToLayer("Player" + data_.playerIndex));

		//orient the player in viewing direction
		spawnedPlayer.transform.rotation = Quaternion.LookRotation(spawnedPlayer.transform.position.x > 0? Vector3.left : Vector3.right);

		PlayerClass spawnedPlayerClass = spawnedPlayer.GetComponent<PlayerClass>();
		spawnedPlayerClass.set(data_, UI_, statistics_, gameData.startingLives);
		UI_.claimGUI();
		players[data_.playerIndex -1] = spawnedPlayerClass;

		_onPlayerSpawn.Invoke(spawnedPlayerClass);
		return spawnedPlayerClass;
	}

	/// <summary>
	/// The border's top is made infinite, so objects flung upward survive and only falling or
	/// sideways objects are removed. Null entries from destroyed objects are dropped too. Removals
	/// are collected first because changing the list while enumerating it throws.
	/// </summary>
	private void killFallenObjects()
	{
		List<GameObject> looseObjectsToRemove = new List<GameObject>();
		Rect killWorldBorder = getWorldKillBorder();
		killWorldBorder.yMax = Mathf.Infinity;
		killWorldBorder.drawRect(Color.red, 2f);
		foreach (GameObject obj in looseObjects)
		{
			if (obj == null || !killWorldBorder.Contains(obj.transform.position))
			{
				looseObjectsToRemove.Add(obj);
			}
		}
		foreach (GameObject obj in looseObjectsToRemove)
		{
			looseObjects.Remove(obj);
			Destroy(obj);
		}
	}
	#endregion


	/// <summary>
	/// With teams, true only when one team has nobody alive or able to respawn and the other has
	/// somebody. Without teams, true when exactly one player remains in a multiplayer game, or none
	/// in a solo game.
	/// </summary>
	public bool isExactlyOneTeamOrPlayerStanding()
	{
		if (gameData.teamsEnabled)
		{
			PlayerClass[] redTeamPlayersAlive = playersOfTeam(Team.RED_TEAM).Where(x => x.isAlive() || x.canRespawn()).ToArray();
			PlayerClass[] blueTeamPlayersAlive = playersOfTeam(Team.BLUE_TEAM).Where(x => x.isAlive() || x.canRespawn()).ToArray();
			if (blueTeamPlayersAlive.Length == 0 && redTeamPlayersAlive.Length > 0)
			{
				return true;
			}
			if (redTeamPlayersAlive.Length == 0 && blueTeamPlayersAlive.Length > 0)
			{
				return true;
			}
			return false;
		}
		PlayerClass[] playersStillAlive = activePlayers.Where(x => x.isAlive() || x.canRespawn()).ToArray();
		if (gameData.playerCount > 1)
		{
			return playersStillAlive.Length == 1;
		}
		return playersStillAlive.Length == 0;
	}

	/// <summary>
	/// Stops the gamemode and timer and sets Status to OVER, which keeps killPlayer from respawning
	/// anyone. It records the survivor's index (-1 for none), disables players and destroys loose
	/// objects. It then cancels the repeating kill checks and stops audio.
	/// </summary>
	public void gameOver(PlayerClass lastStandingPlayer_, UnityAction onGameoverScreenReturn_)
    {
		_gamemode.OnGameOver();
		_timer.isTicking = false;
		Status = GameStatus.OVER;

		gameStats.lastStandingPlayerIndex = lastStandingPlayer_ != null ? lastStandingPlayer_.playerData.playerIndex : -1;

		foreach (PlayerClass player in activePlayers) {
			player.OnGameOver();
			player.enabled = false;
		}

		foreach (var o in looseObjects) {
			Destroy(o);
		}
		looseObjects.Clear();


		if (lastStandingPlayer_ != null)
		{
			if (gameData.teamsEnabled && lastStandingPlayer_.playerData.team != Team.NO_TEAM)
			{
				Debug.Log(lastStandingPlayer_.playerData.team + " wins!");
			}
			else
			{
				Debug.Log(lastStandingPlayer_.name + " wins!");
			}
		}
		CancelInvoke("killFallenPlayers");
		CancelInvoke("killFallenObjects");
		AudioManager.instance.stopAllMusic();
		AudioManager.instance.stopAllSound();

		GameoverControllerClass gameoverGui = _gui.GetComponentInChildren<GameoverControllerClass>();
		// With a callback, the game-over screen runs and calls it on return. With none, cleanup
		// happens at once.
		if (onGameoverScreenReturn_ != null)
		{
			gameoverGui.OnGameoverReturn.AddListener(onGameoverScreenReturn_);
			gameoverGui.doGameover();
		}
		else
		{
			onGameoverEnd();
		}
	}

	/// <summary>
	/// Destroys the players, resets islands and spawn blocks, and clears the tracked arrows.
	/// </summary>
	private void onGameoverEnd()
	{
		foreach (PlayerClass player in activePlayers) {
			Destroy(player.gameObject);
		}
		foreach (BaseIslandClass island in Islands)
		{
			island.reset();
		}
		foreach (SpawnBlockClass spawn in getAllSpawns())
		{
			spawn.reset();
		}
		OSArrowController.clearTrackedObjects();
	}

	/// <summary>
	/// Cleans up, swaps the game GUI for a new post-game screen that gets this level, resets the
	/// camera and hides the level.
	/// </summary>
	public void goToScoreScreen()
	{
		onGameoverEnd();
		//hide game GUI
		_gui.SetActive(false);
		//import score screen gui
		GameObject spawnedScoreScreen = Instantiate(GlobalVariables.instance.postGameScreenPrefab);
		spawnedScoreScreen.GetComponentInChildren<PostGameMenuClass>().set(this);
		Camera.main.GetComponent<CameraController> ().reset();
		//hide level itself
		this.gameObject.SetActive(false);

		// true includes inactive children, which is needed because _gui was just deactivated.
		_gui.GetComponentInChildren<GameoverControllerClass>(true).DisableGreyScale();
	}

	/// <summary>
	/// Reuses the stored player data. Each player goes through the same spawn choice as Start, and
	/// their GUI score and lives are reset. Statistics are rebuilt, the camera is re-bound, and
	/// team scores are zeroed. The kill checks and countdown restart; the countdown end re-adds the
	/// limit listeners.
	/// </summary>
	public void rematch()
	{
		Status = GameStatus.STARTING;
		//remove all players
		foreach (PlayerClass player in activePlayers) {
			Destroy(player.gameObject);
		}

		_timer.reset();
		_gui.SetActive(true);
		this.gameObject.SetActive(true);
		_gamemode.OnGameInit();

		List<SpawnBlockClass> usedSpawnPoints = new List<SpawnBlockClass>();
		InGameGuiController[] playerUIs = _gui.GetComponentsInChildren<InGameGuiController>();
		foreach(GameData.PlayerData dataIt in gameData.playerData)
		{
			if (dataIt == null)
			{
				continue; // data will be null if there wasn't a player in this "slot"
			}
			
			SpawnBlockClass spawnPointToUse =
				getSpawnPointsEnsureNotEmpty(dataIt.team)
					.Except(usedSpawnPoints)
							.FirstOrDefault() ?? getAllSpawns().Except(usedSpawnPoints).First(); // as in Start

			PlayerClass player = SpawnPlayer(dataIt, playerUIs[dataIt.playerIndex-1], null, false);
			player.transform.position = spawnPointToUse.transform.position;
			player.gameObject.SetActive(true);
			player.set(dataIt, playerUIs[dataIt.playerIndex-1], null, gameData.startingLives);
			playerUIs[dataIt.playerIndex-1].claimGUI();
			playerUIs[dataIt.playerIndex-1].setScore(0);
			playerUIs[dataIt.playerIndex-1].resetLifeCount();
			usedSpawnPoints.Add(spawnPointToUse);
		}

		// Rebuilt after the loop so that it holds the new players' statistics.
		_statistics = new GameStatistics(players.Select(x => x == null ? null : x.statistics).ToArray());
		Camera.main.GetComponent<CameraController>().set(this);
		
		if (gameData.teamsEnabled) {
			_blueTeamScoreCounter.setValue (0);
			_redTeamScoreCounter.setValue (0);
		}
		InvokeRepeating("killFallenPlayers", 1, 0.2f);
		InvokeRepeating("killFallenObjects", 1, 0.2f);
		startCountDown();
	}

	/// <summary>
	/// Lets a dead player with respawns left skip the respawn delay by pressing confirm; the
	/// pending delayed Spawn is cancelled so it does not run a second time.
	/// </summary>
	void FixedUpdate()
	{
		//update respawning players
		PlayerClass[] respawningPlayers = activePlayers.Where(x => !x.isAlive() && x.canRespawn()).ToArray();
		foreach (PlayerClass player in respawningPlayers)
		{
			if (player.InputInstance.IsButtonDown(MyInput.Action.CONFIRM) && !player.IsRespawning)
			{
				player.CancelInvoke("Spawn");
				player.Spawn(false);
			}
		}
	}

	void Update()
	{
		_onUpdate.Invoke();
	}

	/// <summary>
	/// Each loose controller pressing A joins. The check stops once the player count reaches the
	/// number of spawns.
	/// </summary>
	private void checkHotjoin()
	{
		for (int i = 0; i < _looseControllers.Length; ++i)
		{
			if (_looseControllers[i] != null && _looseControllers[i].WasButtonPressed(Button.A))
			{
				hotJoin(i);
				if (gameData.playerCount >= getAllSpawns().Count())
				{
					_onUpdate.RemoveListener(checkHotjoin);
				}
			}
		}
	}

	/// <summary>
	/// Takes the lowest index from 1 to 4 that no active player holds. With teams, the new player
	/// joins whichever team has fewer players, and ties go to red, e.g. 2 blue and 2 red gives red.
	/// The character is random; team players get the skin index just past the regular skins plus
	/// the team's value. Lives are the integer average over active players, e.g. 5 lives over a
	/// count of 2 gives 2. The count divides by the player count from before this join, and the sum
	/// includes the slot just filled. The join prompt then moves to the next free UI.
	/// </summary>
	private void hotJoin(int index_)
	{
		// find player index of "next" player thats not playing
		int newPlayerIndex = new int[] { 1, 2, 3, 4 }.Except(activePlayers.Select(x => x.playerData.playerIndex)).FirstOrDefault();

		InGameGuiController[] playerUIs = _gui.GetComponentsInChildren<InGameGuiController>();
		InGameGuiController newPlayerUI = null;
		if (playerUIs[newPlayerIndex-1].isClaimed)
		{
			Debug.LogError("something went wrong when trying to hot join, apparently, the first available slot's ui was taken (that is the slot was free, but the ui was not)");
		}
		else
		{
			newPlayerUI = playerUIs[newPlayerIndex-1];
			newPlayerUI.claimGUI();
		}

		Team newPlayerTeam = Team.NO_TEAM;
		if(gameData.teamsEnabled)
		{
			IEnumerable<Team> currentTeams = activePlayers.Select(x => x.playerData.team);
			int numberOfBluePlayers = currentTeams.Count(x => x == Team.BLUE_TEAM);
			int numberOfRedPlayers = currentTeams.Count(x => x == Team.RED_TEAM);

			newPlayerTeam = numberOfBluePlayers < numberOfRedPlayers ? Team.BLUE_TEAM : Team.RED_TEAM;
		}

		int characterIndex = UnityEngine.Random.Range(0, GlobalVariables.instance.playerPrefabs.Length);
		int playerSkinCount = GlobalVariables.instance.getCharacterData(characterIndex).skinNames.Length;
		int skinIndex = newPlayerTeam == Team.NO_TEAM ? UnityEngine.Random.Range(0, playerSkinCount) : playerSkinCount + (int)newPlayerTeam;

		GameData.PlayerData newPlayerData = new GameData.PlayerData(characterIndex, newPlayerIndex, _looseControllers[index_].controllerIndex, skinIndex, newPlayerTeam);

		gameData.playerData[newPlayerIndex -1] = newPlayerData;

		PlayerClass spawnedPlayer = SpawnPlayer(newPlayerData, newPlayerUI, null);
		// A random spawn from the team's candidates, so it may land on a spawn already in use.
		spawnedPlayer.transform.position = getSpawnPointsEnsureNotEmpty(newPlayerTeam).ToArray().getRandomEntry().transform.position;

		uint spawnLives = (uint) (activePlayers.Select(x => (int) x.playerGUI.livesLeft()).Sum() / gameData.playerCount);

		newPlayerUI.set(spawnLives, newPlayerData, gameData.winCondition);

		Camera.main.gameObject.GetComponent<CameraController>().AddFocusPoint(spawnedPlayer.GetPosition);

		_looseControllers[index_] = null;

		gameData.playerCount++;

		InGameGuiController nextUI = playerUIs.FirstOrDefault(x => !x.isClaimed);
		if (nextUI != null)
		{
			nextUI.displayJoinPrompt(true);
		}

		_onHotJoin.Invoke(spawnedPlayer);
	}
	#region blocks and islands

	#region blockgetters
	/// <summary>
	/// A linear scan of the cache. Unity's Vector3 == allows a tiny tolerance, so near-integer
	/// indices still match.
	/// </summary>
	public BaseBlockClass blockWithKey(Vector3 key_)
	{
		return _allLevelBlocks.FirstOrDefault(x => x.indexInLevel == key_);
	}
	
	/// <summary>
	/// Always four entries, in the order up, right, down, left, with null where no block passes the
	/// filter.
	/// </summary>
	public BaseBlockClass[] blockNeighbours(Vector3 key_, Func<BaseBlockClass, bool> filter_ = null)
	{
		IEnumerable<BaseBlockClass> masterList = _allLevelBlocks;
		if (filter_ != null)
		{
			masterList = masterList.Where(filter_);
		}
		BaseBlockClass[] result = new BaseBlockClass[4];
		result[0] = masterList.FirstOrDefault(x => x.indexInLevel == key_ + Vector3.up);
		result[1] = masterList.FirstOrDefault(x => x.indexInLevel == key_ + Vector3.right);
		result[2] = masterList.FirstOrDefault(x => x.indexInLevel == key_ + Vector3.down);
		result[3] = masterList.FirstOrDefault(x => x.indexInLevel == key_ + Vector3.left);
		return result;
	}
	#endregion

	#region block creation / deletion
	/// <summary>
	/// Builds a new dictionary on each call, so calling it twice does not throw on duplicate keys.
	/// Resources.Load returns null for a missing prefab, which leaves a key with a null value.
	/// </summary>
	public static void loadBlockPrefabs()
	{
		blockPrefabs = new Dictionary<BlockType, GameObject>();
		blockPrefabs.Clear();
		
		string blockPrefabPath = "World/Blocks/Prefabs/";
		blockPrefabs.Add(BlockType.BASE_BLOCK, Resources.Load<GameObject>(blockPrefabPath + "BaseBlock"));
		blockPrefabs.Add(BlockType.SPAWN_POINT, Resources.Load<GameObject>(blockPrefabPath + "SpawnPoint"));
		blockPrefabs.Add(BlockType.PICKUP_SPAWN_POINT, Resources.Load<GameObject>(blockPrefabPath + "PickupSpawnPoint"));
		blockPrefabs.Add(BlockType.SPRINGY_BLOCK, Resources.Load<GameObject>(blockPrefabPath + "SpringyBlock"));
		blockPrefabs.Add(BlockType.MOVING_BLOCK, Resources.Load<GameObject>(blockPrefabPath + "MovingBlock"));
		blockPrefabs.Add(BlockType.SHOOTY_BLOCK, Resources.Load<GameObject>(blockPrefabPath + "ShootyBlock"));
		blockPrefabs.Add(BlockType.GOAL_POST, Resources.Load<GameObject>(blockPrefabPath + "GoalPostBlock"));
		blockPrefabs.Add(BlockType.GOAL_WALL, Resources.Load<GameObject>(blockPrefabPath + "GoalWallBlock"));
	}

	/// <summary>
	/// Reloads prefabs and the cache. A level with no cached blocks first has its islands
	/// collected. Each island then refreshes its own blocks. Goal islands are made immutable and
	/// given their team's goal material.
	/// </summary>
	public void refreshBlocks()
	{
		loadBlockPrefabs();

		updateLocalBlockReferences();

		if (_allLevelBlocks.Count == 0)
		{
			Debug.Log("there were no blocks in this level");
			loadIslandsInLevel();
		}

		var filteredIslands = Islands.ToArray();
		_allLevelBlocks.Clear();
		foreach (BaseIslandClass currentIsland in filteredIslands)
		{
			if (currentIsland == null)
			{
				continue;
			}
			//reset local block list
			currentIsland.refreshBlocks();
		}

		foreach (GoalIslandClass goalIt in Islands.Where(x => x is GoalIslandClass).Select(x => x as GoalIslandClass))
		{
			goalIt.immutable = true;
			Team goalTeamTag = goalIt.teamTag;
			goalIt.blocks.ForEach(x => x.setMaterial(_environmentData.getGoalPostMaterial(goalTeamTag)));
		}
	}

	/// <summary>
	/// Blocks under a "Blocks" child are rebuilt as real blocks at their rounded indices through
	/// addBlockAt, which gives them islands, and the holder is destroyed. The island list is then
	/// taken from all children and each island is bound to this level.
	/// </summary>
	public void loadIslandsInLevel()
	{
		//create islands for current structure
		//but devs, you really shouldn't have blocks as children of a level, that would destroy stuff
		Transform blockHolderTransform = this.transform.FindChild("Blocks");
		if (blockHolderTransform != null) {
			BaseBlockClass[] allBlocks = blockHolderTransform.GetComponentsInChildren<BaseBlockClass>();
			foreach(BaseBlockClass blockIt in allBlocks) {
				addBlockAt(supposedIndexOfBlock(blockIt), blockIt.typeOfBlock);
			}
			GameObject.DestroyImmediate(blockHolderTransform.gameObject);
			blockHolderTransform = null; // its destroy immediate, but it will only truly destroy it at the end of the frame, so you don't get null references until in the next frame.
		}
		
		Islands.Clear();
		// Inactive islands count too, since a level read from a file is stored inactive and would
		// have none (so it would be offered for Deathmatch only).
		Islands = GetComponentsInChildren<BaseIslandClass>(true).ToList();
		foreach (BaseIslandClass islandit in Islands) {
			islandit.set(this);
		}
	}
	
	/// <summary>
	/// Lays a floor of base blocks centred on the origin at y 0. For example, a size of (4, 3)
	/// fills x from -2 to 1 and z from -1 to 1, since (int)(3 * 0.5) is 1. It returns false when
	/// the base prefab did not load.
	/// </summary>
	public bool init(Vector2 floorSize_)
    {
		refreshBlocks();

        if (blockPrefabs[BlockType.BASE_BLOCK] == null)
        {
            return false;
        }
		Debug.Log("initiating new level with floor size: " + floorSize_);
		for (int x = 0; x < floorSize_.x; ++x)
		{
			for (int z = 0; z < floorSize_.y; ++z)
			{
				addBlockAt(x - (int)(floorSize_.x * 0.5f), 0, z - (int)(floorSize_.y * 0.5f), BlockType.BASE_BLOCK, blockPrefabs[BlockType.BASE_BLOCK].transform.rotation);
			}
		}
		return true;
    }
	/// <summary>
	/// Rounds the position to whole indices and forwards it.
	/// </summary>
	public BaseBlockClass addBlockAt(Vector3 position_, BlockType type_, Quaternion rotation_)
	{
		return addBlockAt(Mathf.RoundToInt(position_.x), Mathf.RoundToInt(position_.y), Mathf.RoundToInt(position_.z), type_, rotation_);
	}
	/// <summary>
	/// Uses the prefab's own rotation for the type.
	/// </summary>
	public BaseBlockClass addBlockAt(Vector3 position_, BlockType type_, BaseIslandClass island_ = null)
	{
		return addBlockAt(Mathf.RoundToInt(position_.x), Mathf.RoundToInt(position_.y), Mathf.RoundToInt(position_.z), type_, blockPrefabs[type_].transform.rotation, island_);
	}

	/// <summary>
	/// An occupied index throws ArgumentException, which the catch below turns into a warning and a
	/// null result. The block joins the given island or a new one made for its type, then attaches
	/// to nearby islands. It goes into the cache before its mesh is set, so neighbours remeshing in
	/// setMeshAndNeighbours can find it.
	/// </summary>
	public BaseBlockClass addBlockAt(int x_, int y_, int z_, BlockType type_, Quaternion rotation_, BaseIslandClass island = null)
	{
		Vector3 realPosition = new Vector3(x_, y_, z_);
		try {
			BaseBlockClass conflict = blockWithKey(realPosition);
			if (conflict != null) {
				throw new System.ArgumentException("space already occupied");
			} 
			GameObject blockPrefab = blockPrefabs[type_];
			Vector3 blockSize = GlobalVariables.instance.blockSize;
			// belongs to Level prefab! set that one and not this one!
			Vector3 position = Vector3.Scale(new Vector3(x_, y_, z_), blockSize);

			GameObject newBlock = GameObject.Instantiate(blockPrefab);

			// Both kinds of spawn block go on the "Spawn" layer, and every other block on "Tile".
			newBlock.setLayerRecursively(LayerMask.NameToLayer((type_ == BlockType.SPAWN_POINT || type_ == BlockType.PICKUP_SPAWN_POINT) ? "Spawn" : "Tile"));

			BaseBlockClass baseBlockClass = newBlock.GetComponent<BaseBlockClass>();
			baseBlockClass.indexInLevel = realPosition;
			if (island != null)
			{
				island.attachBlock(baseBlockClass);
			}
			else
			{
				createNewIsland(baseBlockClass);
			}
			baseBlockClass.attachToNearbyIslands();
			newBlock.transform.localPosition = position;
			newBlock.transform.localRotation = rotation_;
			
			_allLevelBlocks.Add(baseBlockClass);
			baseBlockClass.setLid(_environmentData.BlockLidPrefab);
			setMeshAndNeighbours(baseBlockClass);

			if (baseBlockClass.typeOfBlock == BlockType.SHOOTY_BLOCK)
			{
				baseBlockClass.setMaterial(_environmentData.getShootyMat() );
			}
			else
			{
				baseBlockClass.setMaterial(_environmentData.getRandomBlockMaterial() );
			}
			return baseBlockClass;
		} catch (System.ArgumentException e) {
			Debug.LogWarning("you can't place a block there (" + e.Message + ": " + realPosition + ")");
			return null;
		}
	}

	public void setMeshAndNeighbours(BaseBlockClass block_)
	{
		// Only neighbours that canConnect to the block count, and each such neighbour also
		// remeshes against its own connecting neighbours.
		BaseBlockClass[] neighbourBlocks = blockNeighbours(block_.indexInLevel, x => BaseBlockClass.canConnect(block_, x));
		block_.setMesh(neighbourBlocks);
		foreach(BaseBlockClass neighbour in neighbourBlocks.Where(x => x != null))
		{
			neighbour.setMesh(blockNeighbours(neighbour.indexInLevel, x => BaseBlockClass.canConnect(neighbour, x)));
		}
	}

	/// <summary>
	/// Returns if the block is already cached. Otherwise it moves the block up to the first free
	/// cell above its rounded index, e.g. from (3,0,0) to (3,1,0) when the first is taken; it does
	/// not add the block to the cache.
	/// </summary>
	public void addBlock(BaseBlockClass block_)
	{
		foreach (BaseBlockClass blockit in _allLevelBlocks) {
			if (blockit == block_) { //do not add someone twice
				return;
			}
		}
		Vector3 wantedPosition = supposedIndexOfBlock(block_);
		while (blockWithKey(wantedPosition) != null)
		{
			wantedPosition = wantedPosition + Vector3.up; // goes up until cell is free
		}
		block_.transform.position = Vector3.Scale(wantedPosition, GlobalVariables.instance.blockSize);
	}

	/// <summary>
	/// The solid neighbours are captured before the block leaves its island; each is then remeshed
	/// without it. Returns false when no block has that index.
	/// </summary>
	public bool removeBlockAt(int x_, int y_, int z_)
	{
		Vector3 blockPosition = new Vector3(x_, y_, z_);
		BaseBlockClass block = blockWithKey(blockPosition);
		if (block != null)
		{
			_allLevelBlocks.Remove(block);
			BaseBlockClass[] neighbours = blockNeighbours(blockPosition, x => x.isSolid);
			block.parent.removeBlock(block);
			foreach(BaseBlockClass neighbour in neighbours.Where(x => x != null))
			{
				neighbour.setMesh(blockNeighbours(neighbour.indexInLevel, y => BaseBlockClass.canConnect(neighbour, y)));
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Only blocks not already under looseBlocksParent are detached from their island and
	/// reparented.
	/// </summary>
	public void detachBlockFromParentIsland(BaseBlockClass block_)
	{
		if (block_.transform.parent != looseBlocksParent)
		{
			block_.parent.detachBlock(block_);
			this.looseBlocks.Add(block_);
			block_.transform.SetParent(looseBlocksParent);
		}
	}

	/// <summary>
	/// Moving, springy and goal blocks get their own island types, with springy islands limited to
	/// the x/y plane without rotation. Any other type gets a plain island. The block is attached as
	/// the island's first block.
	/// </summary>
	public BaseIslandClass createNewIsland(BaseBlockClass mainBlock_)
	{
		BaseIslandClass newIsland = null;
		switch (mainBlock_.typeOfBlock) {
			case BlockType.MOVING_BLOCK:
				newIsland = createNewIsland<MovingIslandClass>();
				break;
			case BlockType.SPRINGY_BLOCK:
				SpringyIslandClass asSpring = createNewIsland<SpringyIslandClass>();
				asSpring.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
				newIsland = asSpring;
				break;
			case BlockType.GOAL_POST:
			case BlockType.GOAL_WALL:
				newIsland = createNewIsland<GoalIslandClass>();
				break;
			default:
				newIsland = createNewIsland<BaseIslandClass>();
				break;
		}
		newIsland.attachBlock(mainBlock_);
		return newIsland;
	}

	/// <summary>
	/// The new island is named from its type and the island count, e.g. the fourth island gets its
	/// type followed by " 4". It is added to Islands and bound to this level.
	/// </summary>
	public T createNewIsland<T>() where T: BaseIslandClass
	{
		++islandCreations;
		GameObject newIsland = new GameObject();
		newIsland.transform.SetParent(islandParent);
		newIsland.transform.localPosition = Vector3.zero;
		newIsland.transform.localRotation = Quaternion.identity;
		T islandClass = newIsland.AddComponent<T>();
		newIsland.name = string.Empty + islandClass.type + " " + (Islands.Count + 1);
		Islands.Add(islandClass);
		islandClass.set(this);
		return islandClass;
	}

	/// <summary>
	/// Renumbers every island from 1 in list order, so names stay consecutive after one is removed.
	/// </summary>
	public void OnIslandDeath()
	{
		for (int i = 0; i < Islands.Count; ++i)
		{
			Islands[i].name = string.Empty + Islands[i].type + " " + (i + 1); // inefficient
		}
	}

	public void updateIslandsFromBlock(BaseBlockClass block_)
	{
		BaseBlockClass[] neighbours;
		neighbours = blockNeighbours(block_.indexInLevel);
		// In blockNeighbours' order, index 0 is up and 2 is down, so only the islands above and
		// below are absorbed.
		for(int i = 0; i < neighbours.Length; i+=2) // gets every even index in array, which corresponds to neighbours of the block
		{
			if (neighbours[i] != null)
			{
                block_.parent.absorbIsland(neighbours[i].parent);
			}
		}
	}

	/// <summary>
	/// Rounds each component and forwards it.
	/// </summary>
	public bool removeBlockAt(Vector3 index_)
	{
		return removeBlockAt(Mathf.RoundToInt(index_.x), Mathf.RoundToInt(index_.y), Mathf.RoundToInt(index_.z));
	}

	/// <summary>
	/// Divides the world position by the block size and rounds, e.g. x 3.1 with a block size of 2
	/// gives 1.55 and then 2. Mathf.Round sends halves to the even number, so 2.5 becomes 2.
	/// </summary>
	public Vector3 supposedIndexOfBlock(BaseBlockClass block_)
	{
		Vector3 blockPosition = block_.transform.position;
		Vector3 blockSize = GlobalVariables.instance.blockSize;
		Vector3 resultIndex = new Vector3(blockPosition.x / blockSize.x, blockPosition.y / blockSize.y, blockPosition.z / blockSize.z);
		resultIndex = new Vector3((int)Mathf.Round(resultIndex.x), (int)Mathf.Round(resultIndex.y), (int)Mathf.Round(resultIndex.z));
		return resultIndex;
	}
#endregion
#endregion
}
