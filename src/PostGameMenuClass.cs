/*
 * Builds the results screen and lets players choose what to do next. set fills one score column
 * per player slot from the level's statistics and places each player; for team games it also shows
 * the win or lose panel of each team. Awake starts menu music and gathers the buttons. Update
 * waits until every column reports ready, then lets any active column's controller move through
 * the buttons or press one. set must run before the first Update, because only set fills
 * playerColumns.
 */
using System.Linq;
using UnityEngine;
using UI = UnityEngine.UI;
using Gameplay;


public class PostGameMenuClass : MonoBehaviour
{
    [SerializeField]
    private Sprite[] playerIndexSprites;

    [SerializeField]
    private Sprite redTeamWins;
    [SerializeField]
    private Sprite YellowTeamWins;

    [SerializeField]
    private Sprite goldenBar, whiteBar, blackBar;

    [SerializeField]
    private MyUI.NumberHolderClass _whiteLoose;
    [SerializeField]
    private MyUI.NumberHolderClass _whiteWin;
    [SerializeField]
    private MyUI.NumberHolderClass _blackLoose;
    [SerializeField]
    private MyUI.NumberHolderClass _blackWin;
    
    private ScoreScreenColumnController[] playerColumns;
    private MyInput.InputClass[] controllers;

    private LevelClass _level;

    private MyUI.BaseButtonClass[] buttons;

    /// <summary>
    /// -1 means nothing is selected; Update sets it whenever a column is not ready and selects
    /// button 0 silently once all columns are ready.
    /// </summary>
    private int currentButtonIndex = 0;

    [SerializeField]
    private bool wrapButtons = false;


    public void set(LevelClass level_)
    {
        _level = level_;
        
        playerColumns = GetComponentsInChildren<ScoreScreenColumnController>();

        // Input instances are numbered from 1, so slot i gets instance i+1.
        controllers = new MyInput.InputClass[GlobalVariables.instance.maxPlayerCount];
        for(int i = 0; i < controllers.Length; i++)
        {
            controllers[i] = MyInput.InputClass.GetInputInstance(i+1);
        }
        
        if(_level.gameData.playerCount > playerColumns.Length)
        {
            Debug.LogError("fewer playercolumns than players. wat");
        }

        // lastStandingPlayerIndex is 1-based, with 0 meaning none; the bonus is added before
        // scores are read below, so it counts in the totals.
        if(_level.gameData.winCondition == WinCondition.LIVES && _level.gameStats.lastStandingPlayerIndex > 0)
        {
            _level.players[_level.gameStats.lastStandingPlayerIndex - 1].statistics.addPoints(_level.GameMode.ScoreData.LastManStandingValue);
        }

        int[] scores = _level.players.Select(x=>x==null?0:x.statistics.Points).ToArray();
        // 1-based player indices, best placed first.
        int[] placements = _level.getPlayersOrderedByPlacement().Select(x=>x.playerData.playerIndex).ToArray();
        
        Team winTeam = Team.NO_TEAM;

        if(_level.gameData.teamsEnabled)
        {
            // The blue team is shown as white and the red team as black.
            float scoreWhite = _level.getTeamScore(Team.BLUE_TEAM);
            float scoreBlack = _level.getTeamScore(Team.RED_TEAM);
            _whiteWin.setValue(scoreWhite);
            _whiteLoose.setValue(scoreWhite);
            _blackLoose.setValue(scoreBlack);
            _blackWin.setValue(scoreBlack);
            
            // With lives enabled, the team of the top placed player wins; otherwise the higher
            // score does. If both tests pass for different teams, white is checked first and wins.
            bool whiteWins = (_level.gameData.startingLives > 0 && _level.players[placements[0]-1].playerData.team == Team.BLUE_TEAM) || (scoreWhite > scoreBlack);
            bool blackWins = (_level.gameData.startingLives > 0 && _level.players[placements[0]-1].playerData.team == Team.RED_TEAM) || (scoreBlack > scoreWhite);

            if(whiteWins)
            {
                // Each number holder sits two levels below the panel that gets switched on; a draw
                // shows both lose panels.
                _whiteWin.transform.parent.parent.gameObject.SetActive(true);
                _blackLoose.transform.parent.parent.gameObject.SetActive(true);

                winTeam = Team.BLUE_TEAM;
            }
            else if(blackWins)
            {
                _whiteLoose.transform.parent.parent.gameObject.SetActive(true);
                _blackWin.transform.parent.parent.gameObject.SetActive(true);
                winTeam = Team.RED_TEAM;
            }
            else
            {
                _whiteLoose.transform.parent.parent.gameObject.SetActive(true);
                _blackLoose.transform.parent.parent.gameObject.SetActive(true);
            }//end if white wins
        }//end if teams

        for(int index = 0; index < _level.players.Length; index++)
        {
            if(_level.players[index] == null)
            {
                playerColumns[index].setDisabled();
                continue;
            }//end if null

            bool wasLastStanding = _level.gameStats.lastStandingPlayerIndex == index+1;

            int placement = 1;

            // Under SCORE the placement is the player's position in placements, 0 for first; e.g.
            // placements [3,1,2] give player 1 (index 0) placement 1. Under LIVES only the last
            // one standing gets 0, and other win conditions keep 1.
            if(_level.gameData.winCondition == WinCondition.SCORE)
            {
                for(int i = 0; i < placements.Length; i++)
                {
                    if(placements[i] == index+1)
                    {
                        placement = i;
                        break;
                    }
                }

            }
            else if(_level.gameData.winCondition == WinCondition.LIVES)
            {
                placement = wasLastStanding?0:1;
            }
            
            if(placement == 0)
            {
                //second placement test in case of draw
                for(int i = 0; i < scores.Length; i++)
                {
                    // A first place is demoted to 1 when any other slot has the same score, e.g.
                    // scores [5,5,3] leave index 0 and index 1 both at 1; empty slots count as 0.
                    if(scores[i] == scores[index] && index != i)
                    {
                        placement = 1;//second
                        break;
                    }//end if is draw
                }//end loop through scores
            }//end if 1st placement
            
            Team team = _level.gameData.playerData[index].team;

            Sprite barSprite = team == Team.BLUE_TEAM?whiteBar:team==Team.RED_TEAM?blackBar:goldenBar;

            if(_level.gameData.teamsEnabled)
            {
                // In team games the team result replaces the individual one: members of the
                // winning team get 0 and everyone else gets 1, including all players after a draw.
                placement = team==winTeam && team != Team.NO_TEAM ? 0 : 1;
            }

            playerColumns[index].set( placement, _level.players[index].statistics, barSprite, _level.gameData.playerData[index]);
        }//end loop players
    }//end set

    void Awake()
    {
        AudioManager.instance.playMusic(GlobalVariables.instance.getMenuMusic());
        buttons = GetComponentsInChildren<MyUI.BaseButtonClass>();
        foreach(var item in buttons)
        {
            item.set(buttons);
        }
    }


    void Start()
    {
        
    }

    void Update()
    {
        bool isReady = true;
        for(int i = 0; i < playerColumns.Length; i++)
        {
            if(!playerColumns[i].ready)
            {
                isReady = false;
                break;
            }
        }
        if(isReady)
        {
            
            if(currentButtonIndex==-1)
            {
                selectButton(0, true);
            }//end if not selected anything



            // Every active column's controller can navigate, and presses from several players in
            // one frame are each applied in turn.
            foreach(var item in playerColumns.Where(x=>x.gameObject.activeSelf).Select(x=>x.inputInstance))
            {
                if(item.WasButtonPressed(MyInput.Action.MOVE_LEFT) || item.WasButtonPressed(MyInput.Button.DPAD_LEFT))
                {
                    selectButton(currentButtonIndex-1);
                }
                else if(item.WasButtonPressed(MyInput.Action.MOVE_RIGHT) || item.WasButtonPressed(MyInput.Button.DPAD_RIGHT))
                {
                    selectButton(currentButtonIndex+1);
                }
                else if(item.WasButtonPressed(MyInput.Action.CONFIRM))
                {
                    buttons[currentButtonIndex].Press();
                }
            }//end foreach
        }
        else if(!isReady && currentButtonIndex!=-1)
        {
            buttons[currentButtonIndex].DeSelect();
            currentButtonIndex = -1;
        }//end if is ready
    }


    private void selectButton(int newButtonIndex_, bool silent_ = false)
    {
        bool denied = false;

        if(newButtonIndex_ < 0)
        {
            // Wrapping adds or subtracts one list length, e.g. with 3 buttons -1 becomes 2 and 3
            // becomes 0; without wrapping the request is denied.
            if(wrapButtons){newButtonIndex_ += buttons.Length;}
            else{denied = true;}
        }
        else if(newButtonIndex_ >= buttons.Length)
        {
            if(wrapButtons){newButtonIndex_ -= buttons.Length;}
            else{denied = true;}
        }

        // Silent mode skips both sounds and the denied return; it is used for the initial
        // selection of button 0.
        if(!silent_)
        {
            if(denied)
            {
                AudioManager.instance.playSound(UISoundPlayer.deniedSound);
                return;
            }
            else
            {
                AudioManager.instance.playSound(UISoundPlayer.navigationSound);
            }

        }
        
        
        if(currentButtonIndex!=-1){buttons[currentButtonIndex].DeSelect();}
        currentButtonIndex = newButtonIndex_;
        buttons[currentButtonIndex].Select();
    }

    


    public void OnRematchButtonPress()
    {   
        // Destroy takes effect at the end of the frame, so the calls below still run before the
        // menu's root object goes away.
        Destroy(transform.root.gameObject);
        AudioManager.instance.stopAllMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        AudioManager.instance.playSound(UISoundPlayer.startGameSound,Vector3.zero);
        _level.rematch();
    }


    public void OnMainMenuButtonPress()
    {
        AudioManager.instance.stopAllMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Application.LoadLevel(GlobalVariables.MAIN_MENU_SCENE_NAME);
    }//end Method OnMainMenuButtonPress

}//end class PostGameMenuClass
