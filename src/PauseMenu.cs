/*
 * Runs the in-game pause menu as a single instance. PauseGame freezes scaled time, marks the level
 * paused, shows the menu and makes the pausing controller the only source of navigation;
 * ResumeGame undoes these. While the menu is active, Update moves a selection through the buttons
 * gathered under buttonHolder and presses the chosen one, whose handlers are the public methods
 * here. Restart goes through a confirmation dialog, during which this component is disabled. The
 * game-over countdown is hidden while paused and shown again on resume.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UI = UnityEngine.UI;
using EasyDebugConsole;
using MyUI;
using Gameplay;
using Gameplay.Gamemodes.Nootball;



public class PauseMenuClass : MonoBehaviour
{
    public static PauseMenuClass Instance{get; private set;}
	public bool isPaused{get;private set;}

    [SerializeField]
    private GameObject _controlLayoutObj;

    [SerializeField]
    private string _pauseSnapPath;
    public BaseButtonClass[] _menuButtons;
    public RectTransform buttonHolder;
    [SerializeField]
    private int _currentButtonIndex = 0;

    [SerializeField]
    private bool _wrapButtonSelection = true;

    [SerializeField]
    private Animator _controllerAndTipsAnimator;

    [SerializeField]
    private DialogClass _restartConfirmationDialog;
    private GameoverControllerClass _gcc;

    void Awake()
    {
        // Gives every button the whole list and starts each deselected; PauseGame later selects
        // the first.
        _menuButtons = buttonHolder.GetComponentsInChildren<BaseButtonClass>();
        foreach(var item in _menuButtons)
        {
            item.set(_menuButtons);
            item.DeSelect();
        }
    }

    void Start()
    {
        // A second instance removes only this component, not its GameObject, and leaves the
        // existing Instance in place.
        if(Instance != null){Destroy(this); return;}

        Instance = this;
        isPaused = false;

        // Outside the Nootball mode the gamemode-utility button is hidden and the first button
        // takes over its anchors; collecting the buttons again drops the now inactive one, since
        // GetComponentsInChildren skips inactive objects by default.
        if(LevelClass.Instance.gameData.gameModeType != Gameplay.Gamemodes.GamemodeType.NOOTBALL)
        {
            var gamemodeButtonRect = _menuButtons.First(x=>x.CompareTag("gamemodeUtility")).GetComponent<RectTransform>();
            var firstButtonRect = _menuButtons[0].GetComponent<RectTransform>();
            firstButtonRect.anchorMin = gamemodeButtonRect.anchorMin;
            firstButtonRect.anchorMax = gamemodeButtonRect.anchorMax;
            gamemodeButtonRect.gameObject.SetActive(false);
            _menuButtons = buttonHolder.GetComponentsInChildren<BaseButtonClass>();
        }
        // The menu stays hidden, and its Update idle, until PauseGame activates it.
        base.gameObject.SetActive(false);
    }

    void Update()
    {
        // Only the controller that paused the game is read.
        if(isViewingControllayout)
        {
            if(_controller.WasButtonPressed(MyInput.Action.CONFIRM) || _controller.WasButtonPressed(MyInput.Action.CANCEL))
            {
                stopViewingControlScheme();
            }
            else if (_controller.WasButtonPressed(MyInput.Button.X))
            {
                switchInstructions();
            }
        }
        else
        {
            if (_controller.WasButtonPressed(MyInput.Action.MOVE_DOWN) || _controller.WasButtonPressed(MyInput.Button.DPAD_DOWN))
            {
                selectButton(_currentButtonIndex + 1);
            }
            else if (_controller.WasButtonPressed(MyInput.Action.MOVE_UP) || _controller.WasButtonPressed(MyInput.Button.DPAD_UP))
            {
                selectButton(_currentButtonIndex - 1);
            }
            else if (_controller.WasButtonPressed(MyInput.Action.CONFIRM))
            {
                pressButton();
            }
            else if (_controller.WasButtonPressed(MyInput.Action.CANCEL))
            {
                ResumeGame();
            }
            
        }
    }



    void selectButton(int buttonIndex_)
    {
        bool denied = false;

        if(_wrapButtonSelection)
        {
            // With wrapping, stepping past either end comes round, e.g. with 5 buttons index 5
            // becomes 0 and -1 becomes (-1+5)%5 = 4.
            if(buttonIndex_ >= _menuButtons.Length)
            {
                buttonIndex_ %= _menuButtons.Length;
            }
            else if (buttonIndex_ < 0)
            {
                int modulo = _menuButtons.Length;
                buttonIndex_ = (buttonIndex_ + modulo) % modulo; 
            }
        }
        else
        {
            // Without wrapping the index is clamped and marked denied; the highlight only moves
            // when the index changed and was not clamped, while _currentButtonIndex takes the
            // clamped value either way.
            if(buttonIndex_ >= _menuButtons.Length)
            {
                buttonIndex_ = _menuButtons.Length-1;
                denied = true;
            }
            else if (buttonIndex_ < 0)
            {
                buttonIndex_ = 0;
                denied = true;
            }
        }
        bool changed = buttonIndex_ != _currentButtonIndex;
        if(changed)
        {
            if(denied)
            {
                AudioManager.instance.playSound(UISoundPlayer.deniedSound, _menuButtons[buttonIndex_].transform.position);
            }
            else
            {
                AudioManager.instance.playSound(UISoundPlayer.navigationSound, _menuButtons[buttonIndex_].transform.position);
                _menuButtons[_currentButtonIndex].DeSelect();
                _menuButtons[buttonIndex_].Select();
            }
        }

        _currentButtonIndex = buttonIndex_;
    }

    void switchInstructions()
    {
        _controllerAndTipsAnimator.SetTrigger("Switch");
    }


    void pressButton()
    {
        _menuButtons[_currentButtonIndex].Press();
    }


    private MyInput.InputClass _controller;

    public void PauseGame(MyInput.InputClass controller_)
    {
        // A time scale of 0 halts scaled time; this menu reads its input in Update, which still
        // runs.
        Time.timeScale = 0;
        isPaused = true;
        LevelClass.Instance.Status = GameStatus.PAUSED;
        base.gameObject.SetActive(true);
        _controller = controller_;
        // selectButton changes nothing visible when the index is already 0, so the first button is
        // also selected directly.
        selectButton(0);
        _menuButtons[0].Select();
        AudioManager.instance.playMusic(_pauseSnapPath);
        
        foreach(var item in LevelClass.Instance.activePlayers)
        {
            item.InputInstance.resetButtonStates();
            item.InputInstance.PauseControllerVibration(true);
            item.FollowUI.enabled = false;
        }
        // The countdown is hidden only if it is running, and _gcc is kept only in that case, so
        // ResumeGame and doRestart know whether to touch it.
        _gcc = transform.root.GetComponentInChildren<GameoverControllerClass>();
        if(_gcc.IsCounting){_gcc.hideCounter(true);}
        else{_gcc = null;}
    }

    public void ResumeGame()
    {
        AudioManager.instance.stopMusic(_pauseSnapPath, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        if(_gcc != null)
        {
            _gcc.hideCounter(false);
        }

        Time.timeScale = 1;
        isPaused = false;
        LevelClass.Instance.Status = GameStatus.RUNNING;
        base.gameObject.SetActive(false);
        foreach(var item in LevelClass.Instance.activePlayers)
        {
            item.FollowUI.enabled = true;

            item.InputInstance.PauseControllerVibration(false);
        }
    }

    public void RespawnBall()
    {
        // The game resumes only when destroyBall reports success; otherwise a denied sound plays
        // and the menu stays open.
        if((LevelClass.Instance.GameMode as NootballGamemode).destroyBall())
        {
            ResumeGame();
        }
        else
        {
            AudioManager.instance.playSound(UISoundPlayer.deniedSound);
            Debug.Log("denied!");
        }
    }//end Method RespawnBall

    public void ExitGame()
    {
        // Resuming first restores the time scale, status and player UI before the level ends and
        // goes to the score screen.
        ResumeGame();
        LevelClass.Instance.gameOver(null, LevelClass.Instance.goToScoreScreen);
    }

    public void viewControlScheme()
    {
        _controlLayoutObj.SetActive(true);
        isViewingControllayout = true;
    }

    public void stopViewingControlScheme()
    {
        _controlLayoutObj.SetActive(false);
        isViewingControllayout = false;
    }

    public void RestartGame()
    {
        _restartConfirmationDialog.set(onRestartConfirmationReturn, "Are you sure you want to restart?", "Yes", "No");
        _restartConfirmationDialog.Enter(LevelClass.Instance.activePlayers.Select(x=>x.InputInstance).ToArray());
        // Disabling this component stops its Update, so the pause menu ignores input while the
        // dialog is open; the dialog listens to every active player, and its answer re-enables
        // this component.
        enabled = false;
    }

    private void onRestartConfirmationReturn(bool doRestart_)
    {
        enabled = true;
        if(doRestart_)
        {
            doRestart();
        }
    }

    private void doRestart()
    {
        // ResumeGame shows the countdown again, so it is hidden once more below before the
        // rematch.
        ResumeGame();
        LevelClass.Instance.gameOver(null, null);
		if(_gcc != null)
		{
			_gcc.hideCounter(true);
		}
        else{Debug.Log("gui did not have gameovercontroller");}
		LevelClass.Instance.rematch();
    }

    private bool isViewingControllayout {get;set;}

}//class PauseMenu
