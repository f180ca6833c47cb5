/*
 * Final setup screen that shows the controller layout. Its images and start text are made fully
 * transparent when it is set up and on exit, and fully opaque on entry. While it is active, any
 * claimed player can confirm to start the game, cancel to go back, or press X to fire the
 * animator's "Switch" trigger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class ControllerLayoutSetupClass : BaseSetupMenuClass
{
    [SerializeField]
    Image[] _images;
    public Image startText;
    [SerializeField]
    Animator _controllerAndTipsAnimator;
    protected override void OnUpdate() {
        base.OnUpdate();
        for (int i = 0; i < origin.players.Length; i++)
        {
            if(origin.players[i] == null)
                continue;

            // The checks are chained, so for one player in one update confirm takes precedence
            // over cancel, and cancel over X.
            if(origin.players[i].inputInstance.WasButtonPressed(MyInput.Action.CONFIRM) )
            {
                origin.StartGame();
                continue;
            }
            else if(origin.players[i].inputInstance.WasButtonPressed(MyInput.Action.CANCEL) )
            {
                origin.goToPreviousMenu();
                continue;
            }
            else if(origin.players[i].inputInstance.WasButtonPressed(MyInput.Button.X) )
            {
                switchInstructions();
                continue;
            }
        }
    }

    private void switchInstructions() {
        _controllerAndTipsAnimator.SetTrigger("Switch");
    }

    protected override void OnSet()
    {
        base.OnSet();

        // Zero alpha makes the colour invisible regardless of its RGB values.
        startText.color = new Color(0, 0, 0, 0);
        foreach (var img in _images) {
            img.color = new Color(0, 0, 0, 0);
        }
    }
    protected override void OnEnterMenu(BaseSetupMenuClass previousMenu_)
    {
        base.OnEnterMenu(previousMenu_);

        startText.color = new Color(1, 1, 1, 1);
        foreach (var img in _images) {
            img.color = new Color(1, 1, 1, 1);
        }

    }
    protected override void OnExitMenu(BaseSetupMenuClass nextMenu_)
    {
        base.OnExitMenu(nextMenu_);

        startText.color = new Color(0, 0, 0, 0);
        foreach (var img in _images) {
            img.color = new Color(0, 0, 0, 0);
        }
    }
}
