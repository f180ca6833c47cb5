using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System;

using MyUI;

using Gameplay;
using static Gameplay.GameData;

using MyInput;
using Action = MyInput.Action;

using UnityEngine.SceneManagement;

using Gameplay.Gamemodes;


/// <summary>
/// The general script used in the main menu
/// </summary>
public class MainMenuClass : MonoBehaviour
{
    [SerializeField]
    private GamemodeType _gamemode;
    [SerializeField]
    private uint _quickstartStartingLives;
    [SerializeField]
    private float _quickstartStartingtime;
    [SerializeField]
    private int _quickstartTargetScore;


    [SerializeField]
    private DialogClass _unavailableDialog;
    [SerializeField]
    private GameObject _demoVersionNote;

    [SerializeField]
    private BaseButtonClass[] _menuButtons;
    /// <summary>
    /// The order must match the order of the buttons under buttonHolder; the marker's bool for
    /// index i is set when button i is selected.
    /// </summary>
    private string[] _triggerNames = { "NewGame", "QuickStart", "LevelEditor", "Settings", "Exit" };
    [SerializeField]
    private RectTransform buttonHolder;
    [SerializeField]
    private Animator _buttonMarker;
    private int currentButtonIndex = 0;
    [SerializeField]
    private bool _wrapButtons;
    [SerializeField]
    private Vector2 buttonSize;

    /// <summary>
    /// -1 means no controller has confirmed the quick start yet.
    /// </summary>
    private int _quickStartButtonPresser = -1;

    private InputClass[] inputInstances;

    private int _frameCounter = 0;

    private OptionsMenuClass optionsMenu;

    void Start () {

        Cursor.visible = false;
        _demoVersionNote.SetActive(false);

        //start menu music
        AudioManager.instance.playMusic(GlobalVariables.instance.getMenuMusic());

        //sets a new inputinstance for each controller supported by the game
        inputInstances = new InputClass[GlobalVariables.instance.maxPlayerCount];
        // Controller indices start at 1, so the instances are fetched with i + 1.
        for(int i = 0; i < GlobalVariables.instance.maxPlayerCount; i++)
        {
            inputInstances[i] = InputClass.GetInputInstance(i + 1);
        }        

        // The serialized array is replaced by the buttons found under buttonHolder, in hierarchy
        // order.
        _menuButtons = buttonHolder.GetComponentsInChildren<BaseButtonClass>();

        for (int i = 0; i < _menuButtons.Length; i++)
        {
            _menuButtons[i].set(_menuButtons);
        }

        _menuButtons[currentButtonIndex].Select();

        optionsMenu = GetComponentInChildren<OptionsMenuClass>(true);
    }

    void Update () {    //Input is here

        // While the options menu is open, it takes the input and the main menu ignores every
        // controller.
        if(optionsMenu.enabled)     //disables all inputs
        {
            return;
        }

	    // Every controller is polled, so two players pressing down in the same frame move the
	    // selection twice.
	    foreach(InputClass input in inputInstances) //check inputs for each controller
        {
            if (input.WasButtonPressed(Action.MOVE_DOWN) || input.WasButtonPressed(Button.DPAD_DOWN) )
            {
                var _frame = Time.frameCount;
                if (_frame == _frameCounter + 1)
                    print("moved down twice in a row!!!!!");
                _frameCounter = _frame;
                selectButton(currentButtonIndex + 1);
            }
            else if (input.WasButtonPressed(Action.MOVE_UP) || input.WasButtonPressed(Button.DPAD_UP))
            {
                selectButton(currentButtonIndex - 1);
            }
            else if (input.WasButtonPressed(Action.CONFIRM))
            {
                // Index 1 is the quick start button, matching "QuickStart" in _triggerNames; the
                // presser's controller becomes player one.
                if (currentButtonIndex == 1)    //if the quickstart button was pressed, save who the presser is
                {
                    _quickStartButtonPresser = input.controllerIndex;
                }
                    pressButton();
            }
        }
	}

    /// <summary>
    /// selects the next button (from up/downarrows)
    /// </summary>
    /// <param name="buttonIndex_"></param>
    private void selectButton(int buttonIndex_)
    {
        //check if a new button was pressed and a new sound has to be played
        bool play = !(buttonIndex_ == currentButtonIndex);
        bool deniedSound = false;

        #region adjust new button index
        if (buttonIndex_ >= _menuButtons.Length) //make it wrap around
        {
            if (_wrapButtons)
            {
                // Going past the end wraps to the start, for example 5 with 5 buttons becomes 0.
                buttonIndex_ %= _menuButtons.Length;
            }
            else
            {
                buttonIndex_ = _menuButtons.Length - 1;
                // When clamped at an edge, the denied sound plays instead of the move sound.
                deniedSound = true;
            }
        }
        else if (buttonIndex_ < 0)
        {
            if (_wrapButtons)
            {
                while (buttonIndex_ < 0)
                {
                    buttonIndex_ += _menuButtons.Length;
                }
            }
            else
            {
                buttonIndex_ = 0;
                deniedSound = true;
            }
        }
        #endregion

        if (play)
        {
            if (deniedSound)
            {
                AudioManager.instance.playSound(UISoundPlayer.deniedSound, Vector3.zero);
            }
            else
            {
                AudioManager.instance.playSound(UISoundPlayer.navigationSound, Vector3.zero);
            }
        }

        _menuButtons[currentButtonIndex].DeSelect(); //deselect current button
        currentButtonIndex = buttonIndex_;
        _menuButtons[currentButtonIndex].Select(); //select the new button

        #region update button_marker/movement to correct position
        if (play)
        {
            setButtonMarkerTrigger();
        }
        #endregion
    }

    private void setButtonMarkerTrigger()
    {
        if (_buttonMarker == null)
        {
            return;
        }
        for (int i = 0; i < _triggerNames.Length; i++)
        {
            _buttonMarker.SetBool(_triggerNames[i], i == currentButtonIndex);
        }
    }

    private void pressButton()
    {
        _menuButtons[currentButtonIndex].Press();
    }

    private void unloadMainMenuScene()
    {
        GameObject directionalLight = GameObject.Find("Directional Light");
        GameObject mainMenuCamera = gameObject.transform.root.gameObject;

        Destroy(directionalLight); //the directional light named lightmapper, located in this scene persists after beginning the new scene, imho the reason the menu needs to be unloaded is because
        Destroy(mainMenuCamera);
    }

    /// <summary>
    /// called by the Quick Start button, plays a random level
    /// </summary>
    public void QUICK_START()
    {
        if (_quickStartButtonPresser == -1)
        {
            Debug.LogError("nobody pressed quickstart!");
        }

        // Toggling the background camera off and on restarts it before the scene changes.
        Camera backgroundCamera = Camera.main.GetComponentsInChildren<Camera>().FirstOrDefault(x => x.cullingMask == LayerMask.GetMask("Background Objects"));
        if (backgroundCamera != null)
        {
            backgroundCamera.gameObject.SetActive(false);
            backgroundCamera.gameObject.SetActive(true);
        }

        // If levels are still loading, startGame is deferred to the loaded event; a listener left
        // by an earlier press is removed first, so it runs once.
        if(LevelPoolClass.Instance.levelsReady)
        {
            startGame();
        }
        else
        {
            Debug.Log("wait a bit!");
            LevelPoolClass.Instance.OnLevelsLoaded.RemoveListener(startGame);
            LevelPoolClass.Instance.OnLevelsLoaded.AddListener(startGame);
        }
    }

    private void startGame()
    {
        LevelPoolClass.Instance.Filter = x => x.SupportedGamemodes.Contains(_gamemode);
        LevelPoolClass.Instance.UseFilter = true;
        int levelCount = LevelPoolClass.Instance.loadedLevelCount;

        // Range with ints excludes the maximum, so this gives a valid index from 0 to levelCount
        // minus 1. Zero levels gives 0, and the null check below then skips the start.
        int randomLevel = UnityEngine.Random.Range(0, levelCount);
        // The menu camera and light are destroyed before the check below, so a missing level
        // leaves the menu without them.
        unloadMainMenuScene();

        if (LevelPoolClass.Instance.getLevelAt(randomLevel) != null)
        {
            GameObject usedGui = GameObject.Instantiate(GlobalVariables.instance.InGameGuiPrefab);
            usedGui.name = "Gui";

            LevelClass usedLevel = LevelPoolClass.Instance.LoadLevel(randomLevel);

            PlayerData[] pData_ = new PlayerData[GlobalVariables.instance.maxPlayerCount];

            int used_character_index = UnityEngine.Random.Range(0, GlobalVariables.instance.playerPrefabs.Length);
            int used_skin_count = GlobalVariables.instance.getCharacterData(used_character_index).skinNames.Length;

            // Only slot 0 is filled, so quick start plays with one player on the pressing
            // controller; the other slots stay null.
            pData_[0] = new PlayerData(used_character_index, 1, _quickStartButtonPresser, UnityEngine.Random.Range(0,used_skin_count), Team.NO_TEAM);

            usedLevel.set(new GameData(LevelPoolClass.Instance.getLevelAt(randomLevel).gameObject, pData_, 1, _gamemode, WinCondition.SCORE, false, _quickstartStartingLives, _quickstartStartingtime, _quickstartTargetScore), usedGui);

            AudioManager.instance.stopAllMusic();
        }
        LevelPoolClass.Instance.UseFilter = false;
    }

    private void displayLoadingLevels(bool display_)
    {

    }

    /// <summary>
    /// allows re-enabling and re-selecting of this script for better transition
    /// </summary>
    /// <param name="value_"></param>
    private void onUnavailableReturn(bool value_)
    {
        this.enabled = true;

        _menuButtons[currentButtonIndex].Select();
        foreach (BaseButtonClass button in _menuButtons)
        {
            button.hideButton(false);
        }
    }

    /// <summary>
    /// called by some buttons - configures and displays a dialogbox with a warning that the function is not available in the demo version
    /// </summary>
    private void displayUnavailableDialog()
    {
        foreach (BaseButtonClass button in _menuButtons)
        {
            button.hideButton(true);
        }

        _unavailableDialog.set(onUnavailableReturn, "This function is not available in the demo version!", "Ok");
        _unavailableDialog.Enter(inputInstances);
        // Disabling this script stops Update from reading input while the dialog is open;
        // onUnavailableReturn enables it again.
        this.enabled = false;

        _menuButtons[currentButtonIndex].DeSelect();
    }


    // BUTTON FUNCTIONS - CALLED BY THE BUTTONS THEMSELVES:
    private void OnOptionsReturn(Enterable optionsMenu_)
    {
        this.enabled = true;
    }

    public void NEW_GAME()
    {
        AudioManager.instance.playSound(UISoundPlayer.submitSound, Vector3.zero);
        // The game setup scene replaces this one entirely.
        Application.LoadLevel(GlobalVariables.GAME_SETUP_SCENE_NAME);
    }

    public void LEVEL_EDITOR()
    {
        SceneManager.LoadScene(GlobalVariables.LEVEL_EDITOR_SCENE_NAME, LoadSceneMode.Single);
    }

    public void OPTIONS()
    {
        AudioManager.instance.playSound(UISoundPlayer.submitSound, Vector3.zero);
        this.enabled = false;
        optionsMenu.registerForExit(OnOptionsReturn);
        optionsMenu.Enter(inputInstances);
    }

    public void EXIT_GAME()
    {
        AudioManager.instance.playSound(UISoundPlayer.submitSound, Vector3.zero);
        
        Debug.Log("pressed exitgame button");
        Application.Quit();

    }
}
