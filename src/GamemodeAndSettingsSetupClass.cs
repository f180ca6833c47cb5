/*
 * Gamemode menu with two layers: a list of gamemode buttons and, after one is pressed, a column of
 * settings counters for that mode. Which layer is showing is stored in three animator bools and
 * read back into _currentState on awake and at the start of every update. Every controller from 1
 * to the max player count is polled to move the highlight, confirm, or cancel. The public getters
 * hand the chosen gamemode, team flag, and counter values to the rest of setup.
 */
using Gameplay.Gamemodes;
using MyInput;
using MyUI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GamemodeAndSettingsSetupClass : BaseSetupMenuClass {

    [SerializeField]
    Image _gamemodePreview;

    [SerializeField]
    TextClass _gamemodeDescription;

    [SerializeField]
    BaseUIElementClass[] _gamemodeButtons;
    [SerializeField]
    BaseUIElementClass[] _settingsCounters;

    [SerializeField]
    SwipeMenuClass _teamSelector;
    [SerializeField]
    CounterClass _lifeCounter;
    [SerializeField]
    CounterClass _timecounter;
    [SerializeField]
    CounterClass _pointsCounter;

    [SerializeField]
    Animator _ani;

    int _currentlySelectedSetting;
    int _currentlySelectedGamemode;
    [SerializeField]
    bool _wrapGamemodeSelection;
    [SerializeField]
    bool _wrapSettingSelection;

    /// <summary>
    /// Holds every possible controller, not just joined players, so anyone can drive this menu.
    /// </summary>
    MyInput.InputClass[] _inputInstances;

    CurrentState _currentState;

    enum CurrentState
    {
        GAMEMODE_SELECT,
        KOTH_SETTINGS,
        DEATHMATCH_SETTINGS,
        NOOTBALL_SETTINGS
    }

    /// <summary>
    /// At most one of the three bools may be set; two or more throw. When none is set, the state is
    /// GAMEMODE_SELECT.
    /// </summary>
    void updateCurrentState()
    {
        CurrentState result;
        bool kothIsChosen = _ani.GetBool("KOTHChosen");
        bool dmIsChosen = _ani.GetBool("DMChosen");
        bool nbIsChosen = _ani.GetBool("NBChosen");

        int count = 0;

        count += kothIsChosen? 1: 0;
        count += dmIsChosen? 1: 0 ;
        count += nbIsChosen? 1: 0 ;

        if(count > 1)
        {
            Debug.LogError("cannot be in more than one state at a time");
            throw new NotImplementedException();
        }

        if(kothIsChosen)
        {
            result = CurrentState.KOTH_SETTINGS;
        }
        else if(dmIsChosen)
        {
            result = CurrentState.DEATHMATCH_SETTINGS;
        }
        else if(nbIsChosen)
        {
            result = CurrentState.NOOTBALL_SETTINGS;
        }
        else
        {
            result = CurrentState.GAMEMODE_SELECT;
        }

        _currentState = result;
    }

    public Gameplay.Gamemodes.GamemodeType getSelectedGamemode()
    {
        // There is no case for GAMEMODE_SELECT, so this throws until a gamemode button has been
        // pressed.
        switch (_currentState) {
        case CurrentState.KOTH_SETTINGS:
            return GamemodeType.KING_OF_THE_HILL;
        case CurrentState.DEATHMATCH_SETTINGS:
            return GamemodeType.DEATHMATCH;
        case CurrentState.NOOTBALL_SETTINGS:
            return GamemodeType.NOOTBALL;
        }
        throw new NotImplementedException();
    }
    public Gameplay.WinCondition getWinCondition()
    {
        return Gameplay.WinCondition.SCORE;
    }
    public uint getStartingLives()
    {
        // The counter value is cast to uint, so it is expected to be non-negative.
        return (uint)_lifeCounter.getValue();
    }
    public float getStartingTime()
    {
        return _timecounter.getValue();
    }
    public int getTargetScore()
    {
        return _pointsCounter.getValue();
    }
    public bool getIsTeamGame()
    {
        // Nootball is always a team game. Other modes are team games when option 0 of the team
        // selector is chosen. enterSetting preselects option 1 for those modes, so they start as
        // free-for-all.
        return _currentState == CurrentState.NOOTBALL_SETTINGS || _teamSelector.currentlySelected == 0;
    }

    protected override void OnEnterMenu(BaseSetupMenuClass previousMenu_)
    {
        base.OnEnterMenu(previousMenu_);
        // The gamemode remembered from the last visit is highlighted again.
        _gamemodeButtons[_currentlySelectedGamemode].Select();
    }
    protected override void OnAwake()
    {
        foreach (var button in _settingsCounters)
        {
            button.set(button);
        }
        foreach (var button in _gamemodeButtons)
        {
            button.set(button);
        }
        _inputInstances = new MyInput.InputClass[GlobalVariables.instance.maxPlayerCount];
        for (int i = 0; i < _inputInstances.Length; i++)
        {
            _inputInstances[i] = MyInput.InputClass.GetInputInstance(i + 1);
        }
        // The state is read before the preview is drawn, so the first frame already matches the
        // animator.
        updateCurrentState();
        updateGMPreview();
    }
    protected override void OnStart()
    {
        
    }
    protected override void OnUpdate()
    {
        updateCurrentState();

        // Picked before the input loop and used only by a confirm press in the gamemode layer.
        BaseUIElementClass currentSelected = _currentState == CurrentState.GAMEMODE_SELECT? _gamemodeButtons[_currentlySelectedGamemode]: _settingsCounters[_currentlySelectedSetting];
        foreach (var c in _inputInstances)
        {
            if (c.WasButtonPressed(MyInput.Action.MOVE_DOWN) || c.WasButtonPressed(Button.DPAD_DOWN))
            {
                if (canMove(false))
                {
                    move(false);
                    // A controller that moved skips the rest of its checks, so it cannot also
                    // confirm in the same update. A blocked move falls through to the confirm and
                    // cancel checks.
                    continue;
                }
            }
            if (c.WasButtonPressed(MyInput.Action.MOVE_UP) || c.WasButtonPressed(Button.DPAD_UP))
            {
                if (canMove(true))
                {
                    move(true);
                    continue;
                }
            }
            if (c.WasButtonPressed(MyInput.Action.CONFIRM))
            {
                AudioManager.instance.playSound(UISoundPlayer.submitSound);

                if (_currentState == CurrentState.GAMEMODE_SELECT)
                {
                    currentSelected.Press();
                }
                else
                {
                    // In the settings layer, confirm leaves this menu with the current counter
                    // values.
                    goForward();
                }
            }
            else if (c.WasButtonPressed(MyInput.Action.CANCEL))
            {
                goBack();
            }
        }
    }

    void updateGMPreview()
    {
        // The button index is cast straight to GamemodeType, so the button order must match the
        // enum order.
        GamemodeType selectedGamemode = (GamemodeType)_currentlySelectedGamemode;
        _gamemodePreview.sprite = Gameplay.Gamemodes.Gamemode.getPreviewImage(selectedGamemode);
        _gamemodeDescription.textValue = Gameplay.Gamemodes.Gamemode.getDescription(selectedGamemode);
    }

    private bool canMove(bool up_= false)
    {
        switch (_currentState)
        {
            case CurrentState.GAMEMODE_SELECT:
                if(!_wrapGamemodeSelection)
                {
                    // Without wrapping, moving up is blocked at index 0 and moving down at the
                    // last index, and the denied sound plays. With wrapping, every move is
                    // allowed.
                    bool result = up_? _currentlySelectedGamemode != 0: _currentlySelectedGamemode != _gamemodeButtons.Length - 1;
                    if(!result)
                    {
                        AudioManager.instance.playSound(UISoundPlayer.deniedSound);
                    }
                    return result;
                }
                return true;
            case CurrentState.KOTH_SETTINGS:
            case CurrentState.DEATHMATCH_SETTINGS:
            case CurrentState.NOOTBALL_SETTINGS:
                if(!_wrapSettingSelection)
                {
                    bool result = up_? _currentlySelectedSetting != 0: _currentlySelectedSetting != _settingsCounters.Length - 1;
                    if(!result)
                    {
                        AudioManager.instance.playSound(UISoundPlayer.deniedSound);
                    }
                    return result;
                }
                return true;
            default: throw new NotImplementedException();
        }
    }
    private void move(bool up_ = false)
    {
        switch (_currentState)
        {
            case CurrentState.GAMEMODE_SELECT:
                int count;
                _gamemodeButtons[_currentlySelectedGamemode].DeSelect();
                count = _gamemodeButtons.Length;
                // Adding count before the modulo keeps the index non-negative. With 3 buttons,
                // moving up from 0 gives (0 - 1 + 3) % 3 = 2.
                _currentlySelectedGamemode = (_currentlySelectedGamemode + (up_? - 1: 1) + count) % count;
                _gamemodeButtons[_currentlySelectedGamemode].Select();
                updateGMPreview();

                break;
            case CurrentState.KOTH_SETTINGS:
            case CurrentState.DEATHMATCH_SETTINGS:
            case CurrentState.NOOTBALL_SETTINGS:
                count = _settingsCounters.Length;
                selectSetting(_currentlySelectedSetting + (up_? - 1: 1));
                break;
            default: break;
        }
        AudioManager.instance.playSound(UISoundPlayer.navigationSound);
    }

    /// <summary>
    /// The old counter is soft-exited and deselected only if its index is in range. The new index
    /// wraps: with 4 counters, -1 becomes 3 and 4 becomes 0. The new counter is soft-entered with
    /// every controller.
    /// </summary>
    private void selectSetting(int i)
    {
        if(0 <= _currentlySelectedSetting && _currentlySelectedSetting < _settingsCounters.Length)
        {
            (_settingsCounters[_currentlySelectedSetting] as SoftEnterable).SoftExit();
            _settingsCounters[_currentlySelectedSetting].DeSelect();
        }
        _currentlySelectedSetting = (i + _settingsCounters.Length) % _settingsCounters.Length;
        _settingsCounters[_currentlySelectedSetting].Select();
        (_settingsCounters[_currentlySelectedSetting] as SoftEnterable).SoftEnter(_inputInstances);
    }

    public void onDeathMatchGamemodeButtonPressed() {
        enterSetting(CurrentState.DEATHMATCH_SETTINGS);
    }
    public void onKOTHGamemodeButtonPressed() {
        enterSetting(CurrentState.KOTH_SETTINGS);
    }
    public void onNBGamemodeButtonPressed() {
        enterSetting(CurrentState.NOOTBALL_SETTINGS);
    }

    /// <summary>
    /// Resets the team selector for the chosen mode. It then swaps the highlight from the gamemode
    /// button to the remembered setting. The state change itself happens through the animator bool
    /// and is read back on the next updateCurrentState.
    /// </summary>
    private void enterSetting(CurrentState state_)
    {
        _teamSelector.setValues();

        if(state_ == CurrentState.NOOTBALL_SETTINGS)
        {
            print("" + _teamSelector.alternativeCount);
            // Nootball disables option 1 of the team selector and selects option 0, which
            // getIsTeamGame treats as a team game.
            _teamSelector.disableValueAt(1);
            print("" + _teamSelector.alternativeCount);
            _teamSelector.selectData(0, false);
        }
        else
        {
            _teamSelector.selectData(1, true);
        }

        _gamemodeButtons[_currentlySelectedGamemode].DeSelect();
        switch (state_) {
        case CurrentState.KOTH_SETTINGS:
            _ani.SetBool("KOTHChosen", true);
            break;
        case CurrentState.DEATHMATCH_SETTINGS:
            _ani.SetBool("DMChosen", true);
            break;
        case CurrentState.NOOTBALL_SETTINGS:
            _ani.SetBool("NBChosen", true);
            break;
        default:
            throw new ArgumentException ("you cannot entersetting other than koth, koth or koth (arg is " + state_);
        }
        // _currentlySelectedSetting keeps its value from the previous visit, so the same counter
        // is highlighted again.
        _settingsCounters[_currentlySelectedSetting].Select();
        (_settingsCounters[_currentlySelectedSetting] as SoftEnterable).SoftEnter(_inputInstances);
    }

    void exitSettings()
    {
        print("exit settings fucks");
        // Clearing all three bools makes the next updateCurrentState return GAMEMODE_SELECT.
        _ani.SetBool("KOTHChosen", false);
        _ani.SetBool("DMChosen", false);
        _ani.SetBool("NBChosen", false);
        
        _gamemodeButtons[_currentlySelectedGamemode].Select();
        _settingsCounters[_currentlySelectedSetting].DeSelect();
        (_settingsCounters[_currentlySelectedSetting] as SoftEnterable).SoftExit();
    }

    public void goForward()
    {
        origin.goToNextMenu();
    }
    public void goBack()
    {
        // From the gamemode list, cancel leaves this menu. From the settings layer, it only
        // returns to the gamemode list.
        if (_currentState == CurrentState.GAMEMODE_SELECT)
        {
            origin.goToPreviousMenu();
        }
        else
        {
            AudioManager.instance.playSound(UISoundPlayer.backSound);
            exitSettings();
        }
    }
}
