/*
 * Fills one player's column on the score screen and lets that player mark themselves ready. set
 * must run first: it stores the controller, statistics and player data that Update, switchToStats
 * and assembleStats read, picks portraits and bar sprites from the placement and team, and starts
 * the column as not ready. switchToStats swaps the front side for the stats column, and marking
 * ready swaps back, with isInStats tracking which side is showing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script for reacting to the menu buttons being pressed by the player using this column
/// </summary>
public class ScoreScreenColumnController : MonoBehaviour
{
    [SerializeField]
    private Image bar;
    [SerializeField]
    private Image statsBar;
    [SerializeField]
    private Image characterWinPortrait;
    [SerializeField]
    private Image characterLoosePortrait;
    [SerializeField]
    private RectTransform statsColumn;
    [SerializeField]
    private Image readyText;
    public MyInput.InputClass inputInstance { get; private set; }

    public PlayerStatistics playerStats { get; private set; }
    public Gameplay.GameData.PlayerData playerData { get; private set; }
    
    public bool isInStats { get; private set; }
    private int _placement;
    [SerializeField]
    private Image Press2Ready;

    public bool ready { get; private set; }

    public void set(int placement_, PlayerStatistics stats_, Sprite barSprite_, Gameplay.GameData.PlayerData pData_)
    {
        playerData = pData_;

        _placement = placement_;
        // The controller comes from the player's stored controller index, so only that player's
        // presses reach this column.
        inputInstance = MyInput.InputClass.GetInputInstance(pData_.controllerIndex);
        playerStats = stats_;

        ScoreNumbers[] scoreShowers = GetComponentsInChildren<ScoreNumbers>();

        // Relies on the order of the ScoreNumbers children: points, kills, shot hits, block times,
        // pickup uses. At least five are needed, and each cast expects the matching ability data
        // type.
        scoreShowers[0].setvalue(stats_.Points);
        scoreShowers[1].setvalue(stats_.getKillCount());
        scoreShowers[2].setvalue((stats_.getAbilityData(BaseAbilityClass.AbilityType.SHOOT) as ShootAbility.ShootAbilityData).getHitCount(false));
        scoreShowers[3].setvalue((stats_.getAbilityData(BaseAbilityClass.AbilityType.SUCK) as SuckAbility.SuckAbilityData).getBlockTimes());
        scoreShowers[4].setvalue((stats_.getAbilityData(BaseAbilityClass.AbilityType.USE_PICKUP) as UsePickupAbility.UsePickupAbilityData).getUseTimes());

        // Placement 0 is the winner. Only the winner keeps the win portrait and gets the bar
        // sprite passed in (the golden one outside team games).
        if(placement_ == 0)   //zero being the index of the winner
        {
            characterWinPortrait.color = new Color(255,255,255,255);
            // playerIndex is 1-based, so player 1 reads portrait 0.
            characterLoosePortrait.sprite = GlobalVariables.instance.getCharacterData(pData_.characterIndex).skins[pData_.skinIndex].defaultPortraits[pData_.playerIndex-1];    //to get the non-bleached one

            bar.sprite = barSprite_;
            statsBar.sprite = barSprite_;
        }
        else
        {
            characterLoosePortrait.sprite = GlobalVariables.instance.getCharacterData(pData_.characterIndex).skins[pData_.skinIndex].defaultPortraits[pData_.playerIndex - 1];    //to get the non-bleached one
            characterWinPortrait.gameObject.SetActive(false);
        }

        // Every player in a team also gets the bar sprite, their team's colour, whatever their
        // placement.
        if (pData_.team != Gameplay.Team.NO_TEAM)
        {
            bar.sprite = barSprite_;
            statsBar.sprite = barSprite_;
        }

        // The ready text is made transparent and the prompt shown, so every column starts not
        // ready.
        readyText.color = new Color(0, 0, 0, 0);
        Press2Ready.color = Color.white;
    }

    public void switchToStats()
    {
        setActiveStateOfFrontside(false);

        ScoreNumbers[] scoreShowers = statsColumn.GetComponentsInChildren<ScoreNumbers>();
        int[] stats = assembleStats();

        // On a length mismatch, no stats number is updated.
        if(stats.Length != scoreShowers.Length)
        {
            Debug.LogError("assemblestats in scorescreencolumncontroller did not return the same amount of stats that are in stats column");
            return;
        }

        for(int i = 0; i < scoreShowers.Length; i++)
        {
            scoreShowers[i].setvalue(stats[i]);
        }
    }

    /// <summary>
    /// The nine values fill the stats column in order; for example, an air time of 2.6 is shown as
    /// 3.
    /// </summary>
    public int[] assembleStats()
    {
        ShootAbility.ShootAbilityData shootData = playerStats.getAbilityData(BaseAbilityClass.AbilityType.SHOOT) as ShootAbility.ShootAbilityData;
        JumpAbility.JumpAbilityData jumpData = playerStats.getAbilityData(BaseAbilityClass.AbilityType.JUMP) as JumpAbility.JumpAbilityData;

        // MAKE SURE THIS LENGTH EXACTLY MATCHES LENGTH OF STATSCOLUMN (how many numbers are there)
        int[] stats = new[]{
            shootData.getHitCount(false),
            shootData.getHitCount(true),
            shootData.misses,
            shootData.accuracy(),
            playerStats.getLedgeGrabCount(),
            Mathf.RoundToInt(playerStats.longestAirTime()),
            playerStats.pickupsUsed(),
            jumpData.getJumpCount(true),
            playerStats.getFingerStompCount()
        };
        
        return stats;
    }

    public void switchToFrontside()
    {
        setActiveStateOfFrontside(true);
    }

    private void setActiveStateOfFrontside(bool active)
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(active);
        }
        // This runs after the loop, so the stats column ends up the opposite of the front side
        // even if it is one of those children.
        statsColumn.gameObject.SetActive(!active);

        isInStats = !active;
    }

    public void setDisabled()
    {
        this.gameObject.SetActive(false);
        // A disabled column reports ready without playing a sound.
        setReady(true, true);
    }

    private void setReady(bool value_, bool silent_ = false)
    {
        ready = value_;
        if(!silent_)
        {
            // Becoming ready plays the submit sound, and becoming unready plays the back sound.
            AudioManager.instance.playSound(ready ? UISoundPlayer.submitSound : UISoundPlayer.backSound);
        }

        if(value_)
        {
            readyText.color = Color.white;
            Press2Ready.color = new Color(0, 0, 0, 0);
            // Readying while the stats are shown flips the column back to its front side.
            if (isInStats)  //return to frontside
            {
                switchToFrontside();
            }
        }
        else
        {
            Press2Ready.color = Color.white;
            readyText.color = new Color(0, 0, 0, 0);
        }
    }

    void Start () {
        // The trigger name is built from the placement, so placement 2 fires "trigger2".
        this.GetComponent<Animator>().SetTrigger("trigger"+_placement);
	}
	
	void Update () {

        // A toggles to ready and CANCEL toggles back; while ready, A does nothing.
        if(!ready)
        {
            if(inputInstance.WasButtonPressed(MyInput.Button.A))
            {
                setReady(true);
            }
        }
        else //ready
        {
            if (inputInstance.WasButtonPressed(MyInput.Action.CANCEL))
            {
                setReady(false);
            }
        }
	}
}
