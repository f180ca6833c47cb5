/*
 * Runs the match setup screen as a chain of menus found among this object's children. Start gives
 * every menu a reference to this object, then enters the menu at _menuIndex. goToNextMenu and
 * goToPreviousMenu move through the chain. Going past the last menu builds a GameData from the
 * chosen settings, spawns the in-game GUI and the level, and destroys this object. Going before
 * the first menu loads the main menu scene. Every frame the player slots are checked for readiness
 * to show or hide the continue prompt, and LateUpdate stores that result in wasAllReady.
 */
using UnityEngine;
using System.Linq;

public class GameSetupClass : MonoBehaviour {
    [SerializeField]
    private CharacterSelectionSetupClass _characterMenu;
    [SerializeField]
    private GamemodeAndSettingsSetupClass _gamemodeSettingsMenu;
    [SerializeField]
    private LevelSelectSetupClass _levelMenu;
    [SerializeField]
    private ControllerLayoutSetupClass _controllerLayoutMenu;
    /// <summary>
    /// Index into _menues of the menu currently shown. It is serialized, so the starting menu is
    /// chosen in the inspector, and it must be a valid index into the child menus found in Start.
    /// </summary>
    [SerializeField]
    private int _menuIndex;
    /// <summary>
    /// Filled from GetComponentsInChildren, so the order of the child menus in the hierarchy is the
    /// order the menus are stepped through.
    /// </summary>
    private BaseSetupMenuClass[] _menues;
    [SerializeField]
    private GameObject _pressToContinueObj;

    /// <summary>
    /// One entry per possible player, sized to maxPlayerCount in Start; a null entry is an empty
    /// seat.
    /// </summary>
    public CharacterSelectSlotClass[] players;
    /// <summary>
    /// Written in LateUpdate, so code running in Update still sees last frame's value, and
    /// comparing it with allReady() shows whether readiness changed this frame.
    /// </summary>
    public bool wasAllReady { get; private set; }
    public CharacterSelectSlotClass[] joinedPlayers
    {
        get
        {
            // Builds a new array on every access, with the null seats left out.
            return (from x in players where x != null select x).ToArray();
        }
    }
    public int joinedPlayerCount
    {
        get
        {
            return (from x in players where x != null select x).Count();
        }
    }

    public bool getIsTeamGame()
    {
        return _gamemodeSettingsMenu.getIsTeamGame();
    }
    public Gameplay.Gamemodes.GamemodeType getSelectedGamemode()
    {
        return _gamemodeSettingsMenu.getSelectedGamemode();
    }

    public LevelClass getSelectedLevel()
    {
        return _levelMenu.selectedLevel;
    }



    void Start()
    {
        MenuBackgroundController.Instance.hideBackground(false);
        players = new CharacterSelectSlotClass[GlobalVariables.instance.maxPlayerCount];
        _menues = GetComponentsInChildren<BaseSetupMenuClass>();
        // The culling mask must equal the Background Objects mask exactly, so a camera that also
        // renders other layers does not match.
        Camera cam = Camera.main.GetComponentsInChildren<Camera>().FirstOrDefault(x => x.cullingMask == LayerMask.GetMask("Background Objects"));
        if (cam != null)
        {
            cam.gameObject.SetActive(false);
            cam.gameObject.SetActive(true);
        }
        // This only logs an error; Start carries on with whatever references are set.
        if (_characterMenu == null || _gamemodeSettingsMenu == null || _levelMenu == null || _controllerLayoutMenu == null)
        {
            Debug.LogError("forgot to set all the menues in the inspector (the gamesetupmenu needs a reference to each)");
        }
        // Every menu receives Set before any menu is entered, so the first menu entered can
        // already call back into this object.
        foreach (BaseSetupMenuClass menu in _menues)
        {
            menu.Set(this);
        }
        // The previous menu is null because nothing was open before the first menu.
        _menues[_menuIndex].EnterMenu(null);

    }


    /// <summary>
    /// Reads the current selections from the settings, level and character menus at the moment of
    /// the call, so it reflects whatever is chosen when the last menu is passed.
    /// </summary>
    public Gameplay.GameData assembleData()
    {
        Gameplay.Gamemodes.GamemodeType mode = getSelectedGamemode();
        Gameplay.WinCondition con = _gamemodeSettingsMenu.getWinCondition();

        bool isTeamGame = getIsTeamGame();

        uint livesCount = _gamemodeSettingsMenu.getStartingLives();

        float clockTime = _gamemodeSettingsMenu.getStartingTime();
        int targetScore = _gamemodeSettingsMenu.getTargetScore();
 

        return new Gameplay.GameData(getSelectedLevel().gameObject, _characterMenu.getCharacterData(), _characterMenu.playerCount, mode,
                                     con, isTeamGame, livesCount, clockTime, targetScore);
    }


    public void StartGame()
    {
        // Gathered before the menus are cleaned up and before this object is destroyed, while
        // their selections can still be read.
        Gameplay.GameData data = assembleData();// very important information passer(contains level and player data)

        foreach (BaseSetupMenuClass menu in _menues)
        {
            menu.CleanUp();
        }
        GameObject Gui = Instantiate(GlobalVariables.instance.InGameGuiPrefab);
        Gui.name = "Gui";
        GameObject lvl = Instantiate(data.levelPrefab, Vector3.zero, Quaternion.identity);
        lvl.gameObject.SetActive(true);
        lvl.name = data.levelPrefab.name;
        // The level gets the assembled data and the GUI instance it will drive.
        lvl.GetComponent<LevelClass>().set(data, Gui);

        if (GameObject.Find("EventSystem") != null)
            Destroy(GameObject.Find("EventSystem"));

        // Destroy takes effect at the end of the frame, and OnDestroy then shows the menu
        // background again.
        GameObject.Destroy(this.gameObject);

        AudioManager.instance.stopAllMusic();

        AudioManager.instance.playSound(UISoundPlayer.startGameSound, Vector3.zero);

        GameObject dirLight = GameObject.Find("Directional Light");
        if (dirLight != null)
        {
            Destroy(dirLight);
        }

    }

    void Update()
    {
        // The prompt appears only while the character selection menu is active and at least one
        // seat is filled with every filled seat ready.
        if (allReady() && _menues[_menuIndex] is CharacterSelectionSetupClass)
        {
            _pressToContinueObj.SetActive(true);
        }
        else
        {
            _pressToContinueObj.SetActive(false);
        }

    }
    void LateUpdate()
    {
        wasAllReady = allReady();
    }


    /// <summary>
    /// Empty seats are skipped. For example, slots [ready, null, not ready] give false, [ready,
    /// null, null] give true, and all null gives false.
    /// </summary>
    public bool allReady()
    {
        bool isready = true;
        bool isEmpty = true;
        foreach (CharacterSelectSlotClass selSlot in players)
        {
            if (selSlot != null)
            {
                isEmpty = false;
                if (!selSlot.ready)
                {
                    isready = false;
                    break;
                }

            }
        }
        return (isEmpty == false) && isready;
    }

    void OnDestroy()
    {
        MenuBackgroundController.Instance.hideBackground(true);
    }

    /// <summary>
    /// With 3 menus and index 2, the index becomes 3, which is at least the length, so the game
    /// starts; in that case ExitMenu is not called on the current menu.
    /// </summary>
    public void goToNextMenu()
    {
        BaseSetupMenuClass currentMenu = _menues[_menuIndex];
        _menuIndex++;
        if (_menuIndex >= _menues.Length)
        {
            StartGame();
            return;
        }

        BaseSetupMenuClass nextMenu = _menues[_menuIndex];
        currentMenu.ExitMenu(nextMenu);
        nextMenu.EnterMenu(currentMenu);
    }
    /// <summary>
    /// From index 0 the index drops to -1 and the main menu scene loads; the index is left at -1.
    /// </summary>
    public void goToPreviousMenu()
    {
        BaseSetupMenuClass currentMenu = _menues[_menuIndex];
        _menuIndex--;
        if (_menuIndex < 0)
        {
            AudioManager.instance.playSound(UISoundPlayer.backSound);
            Application.LoadLevel(GlobalVariables.MAIN_MENU_SCENE_NAME);
            return;
        }

        BaseSetupMenuClass nextMenu = _menues[_menuIndex];
        currentMenu.ExitMenu(nextMenu);
        nextMenu.EnterMenu(currentMenu);

    }
}
