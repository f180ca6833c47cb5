/*
 * Single-row gamemode picker. Its buttons are collected from a holder when the menu is set up, and
 * exactly one is highlighted at a time. Joined players move left or right, confirm to advance, or
 * cancel to go back. The holder is visible only between entering and exiting the menu. The
 * selection index is cast directly to GamemodeType, so the order of the child buttons must match
 * the enum.
 */
using Gameplay.Gamemodes;
using UnityEngine;

public class GamemodeSelectionSetupClass : BaseSetupMenuClass
{
    [SerializeField]
    private RectTransform _gamemodeButtonHolder;
    [SerializeField]
    private bool _wrapSelection;

    private MyUI.BaseButtonClass[] _gamemodeButtons;

    int _currentlyselected;

    public GamemodeType selectedGameMode { get { return (GamemodeType)_currentlyselected; } }

    protected override void OnSet()
    {
        base.OnSet();
        _gamemodeButtons = _gamemodeButtonHolder.GetComponentsInChildren<MyUI.BaseButtonClass>();
        foreach (var button in _gamemodeButtons)
        {
            // Each button receives the whole group.
            button.set(_gamemodeButtons);
            button.DeSelect();
        }
        _gamemodeButtons[_currentlyselected].Select();
        // Hidden until OnEnterMenu shows it.
        _gamemodeButtonHolder.gameObject.SetActive(false);
    }
    protected override void OnExitMenu(BaseSetupMenuClass nextMenu_)
    {
        base.OnExitMenu(nextMenu_);
        _gamemodeButtonHolder.gameObject.SetActive(false);
    }
    protected override void OnEnterMenu(BaseSetupMenuClass previousMenu_)
    {
        base.OnEnterMenu(previousMenu_);
        _gamemodeButtonHolder.gameObject.SetActive(true);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Every joined player's press is handled, so two players pressing right in the same update
        // move the selection twice.
        foreach (var c in origin.joinedPlayers)
        {
            if (c.inputInstance.WasButtonPressed(MyInput.Action.CANCEL))
            {
                origin.goToPreviousMenu();
            }
            else if (c.inputInstance.WasButtonPressed(MyInput.Action.MOVE_RIGHT))
            {
                nextGamemode();
            }
            else if (c.inputInstance.WasButtonPressed(MyInput.Action.MOVE_LEFT))
            {
                previousGamemode();
            }
            else if (c.inputInstance.WasButtonPressed(MyInput.Action.CONFIRM))
            {
                origin.goToNextMenu();
            }
        }
    }

    private void nextGamemode()
    {
        int oldselect = _currentlyselected;
        int count = _gamemodeButtons.Length;
        if(_wrapSelection)
        {
            // With 3 buttons and index 2, wrapping gives 0. Clamping keeps 2, so no highlight
            // changes.
            _currentlyselected = (_currentlyselected + 1) % count;
        }
        else
        {
            _currentlyselected = Mathf.Min(_currentlyselected + 1, count - 1);
        }
        if(oldselect != _currentlyselected)
        {
            _gamemodeButtons[oldselect].DeSelect();
            _gamemodeButtons[_currentlyselected].Select();
        }
    }

    private void previousGamemode()
    {
        int oldselect = _currentlyselected;
        int count = _gamemodeButtons.Length;
        if(_wrapSelection)
        {
            // Adding count before subtracting keeps the value non-negative: with 3 buttons, index
            // 0 becomes 2.
            _currentlyselected = (_currentlyselected + count - 1) % count;
        }
        else
        {
            _currentlyselected = Mathf.Max(_currentlyselected - 1, 0);
        }
        if(oldselect != _currentlyselected)
        {
            _gamemodeButtons[oldselect].DeSelect();
            _gamemodeButtons[_currentlyselected].Select();
        }
    }
}
