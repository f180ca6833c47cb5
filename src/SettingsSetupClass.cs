/*
 * Setup menu page listing the UI elements one child layer down. Any joined player can move through
 * them with MOVE_UP/MOVE_DOWN, use CONFIRM to press or enter the selected element, and use CANCEL
 * to return to the previous menu. Entering an Enterable hands it every joined input and disables
 * this component until the element's exit callback fires. The page also exposes the chosen lives
 * and time, and derives the win condition from the lives.
 */
using UnityEngine;
using System.Linq;
using MyUI;
using MyInput;
using Gameplay;

public class SettingsSetupClass : BaseSetupMenuClass
{
    private MyUI.BaseUIElementClass[] uiElements;

    [UnityEngine.SerializeField]
    private MyUI.CounterClass lifeCounter;

    [UnityEngine.SerializeField]
    private MyUI.CounterClass timeCounter;
    /// <summary>
    /// -1 means nothing is selected yet, so the first selection skips DeSelect.
    /// </summary>
    private int _currentlySelectedIndex = -1;

    [UnityEngine.SerializeField]
    private bool wrapUIElements;

    public uint startingLives { get { return (uint)lifeCounter.getValue(); } }

    public float startTime { get { return timeCounter.getValue(); } }

    public WinCondition winCondition
    {
        get
        {
            // E.g. 3 lives gives LIVES and 0 gives SCORE.
            return startingLives > 0 ? WinCondition.LIVES : WinCondition.SCORE;

        }
    }

    protected override void OnSet()
    {
        uiElements = gameObject.getComponentsInChildrenXLayersDown<BaseUIElementClass>(1,false);
        foreach (BaseUIElementClass b in uiElements)
        {
            // Every element receives the full sibling array.
            b.set(uiElements);
        }

        //disable so start doesn't get detected
        gameObject.SetActive(false);
    }


    protected override void OnEnterMenu(BaseSetupMenuClass previousMenu_)
    {
        base.OnEnterMenu(previousMenu_);

        // Silent, so entering the menu plays no navigation sound; if index 0 is already selected
        // nothing changes.
        selectUIElement(0,true);

        gameObject.SetActive(true);
    }
    protected override void OnExitMenu(BaseSetupMenuClass nextMenu_)
    {
        

        base.OnExitMenu(nextMenu_);

        gameObject.SetActive(false);
    }
    protected override void OnUpdate()
    {
        MyInput.InputClass[] inputInstances = origin.joinedPlayers.Select(x => x.inputInstance).ToArray();

        foreach (InputClass inputInstance in inputInstances)
        {
            // Inputs are handled player by player, each acting on at most one action per frame.
            // Two players pressing down in the same frame move the selection two steps.
            if (inputInstance.WasButtonPressed(Action.MOVE_DOWN))
            {
                selectUIElement(_currentlySelectedIndex + 1);
                continue;
            }
            else if (inputInstance.WasButtonPressed(Action.MOVE_UP))
            {
                selectUIElement(_currentlySelectedIndex - 1);
                continue;
            }
            else if (inputInstance.WasButtonPressed(Action.CONFIRM))
            {
                //enter stuff
                if (uiElements[_currentlySelectedIndex] is MyUI.Enterable)
                {
                    // Relies on OnEnterMenu having selected an element, so the index is not -1.
                    MyUI.Enterable enterUi = uiElements[_currentlySelectedIndex] as MyUI.Enterable;
                    enterUi.Enter(inputInstances);

                    //start listening for exiting
                    enterUi.registerForExit(OnEnterableExit);

                    //turn off our stuff
                    enabled = false;

                    // Returning skips the remaining players' input this frame.
                    return;
                }

                // Elements that are not Enterable are just pressed.
                uiElements[_currentlySelectedIndex].Press();
                continue;
            }
            else if (inputInstance.WasButtonPressed(Action.CANCEL))
            {
                origin.goToPreviousMenu();
                continue;
            }
        }

        
    }

    private void OnEnterableExit(MyUI.Enterable origin_)
    {
        enabled = true;

        // Pairs with the registration made on each Enter.
        origin_.unRegisterForExit(OnEnterableExit);
    }

    public void selectUIElement(int index_, bool silent_ = false)
    {
        bool outOfBounds = false;

        //wrap selection
        if (wrapUIElements)
        {
            if (index_ < 0)
            {
                // Wrapping shifts by one length, which covers single steps: with four elements, -1
                // becomes 3 and 4 becomes 0.
                index_ += uiElements.Length;
            }
            else if (index_ >= uiElements.Length)
            {
                index_ -= uiElements.Length;
            }
        }
        //keep in bounds
        else if(index_ < 0 || index_ >= uiElements.Length)
        {
            // Without wrapping the selection stays put, and only the denied sound plays.
            outOfBounds = true;
        }

        bool isNew = index_ != _currentlySelectedIndex;




        // Reselecting the current index does nothing and plays no sound.
        if (isNew)
        {
            if (!outOfBounds)
            {
                if (_currentlySelectedIndex != -1)
                {
                    uiElements[_currentlySelectedIndex].DeSelect();
                }
                _currentlySelectedIndex = index_;
                uiElements[_currentlySelectedIndex].Select();
                if (!silent_)
                {
                    AudioManager.instance.playSound(UISoundPlayer.navigationSound);
                }
            }

            if (outOfBounds && !silent_)
            {
                AudioManager.instance.playSound(UISoundPlayer.deniedSound);
            }

            
        }


    }

    public void GoForward()
    {
        origin.goToNextMenu();
    }
}
