/*
 * One player's on-screen panel, showing lives, score, an energy bar that overflows into a
 * supercharge bar, the held pickup or the character portrait, and whether a player occupies it.
 * Awake hides the occupied content and the join prompt, then takes Animators from the parents of
 * chargeText and superchargeBar, so those parents need one. set fills the panel from a player's
 * data and the win condition, while claimGUI and vacateGUI switch the occupied content on and off.
 */
using UnityEngine;
using MyUI;
using UnityEngine.UI;

public class InGameGuiController : MonoBehaviour
{
    /// <summary>
    /// A maximum of 0 means lives are not used, and set hides the life counter in that case.
    /// </summary>
    private uint _maxLifeCount;
    private uint _livesLeft;
    private Gameplay.WinCondition _condition;

    [SerializeField]
    private TextClass _livesText;

    [SerializeField]
    private GameObject _joinPrompt;

    [SerializeField]
    private GameObject _showWhenOccuppied;

    [SerializeField]
    private Image _background;

    public Image airnergyBar;
    public Image superchargeBar;

    private Animator airnergyText;
    private Animator AirnergyBarBorder;
    public GameObject chargeText;


    private bool _isClaimed;

    public bool isClaimed
    {
        get
        {
            return _isClaimed;
        }
        private set
        {
            _isClaimed = value;
        }
    }
    /// <summary>
    /// Returns the global superChargeUiShakeDuration value unchanged; shakeRectTransform uses it as
    /// the largest rotation and offset.
    /// </summary>
    private float shakeIntensity
    {
        get
        {
            return GlobalVariables.instance.superChargeUiShakeDuration;
        }
    }

    [SerializeField]
    private NumberHolderClass _pointCounter;
    [SerializeField]
    private NumberHolderClass _lifeCounter;

    [SerializeField]
    private UnityEngine.UI.Image pickupPic;
    [SerializeField]
    private UnityEngine.UI.Image charPortrait;

    private Gameplay.GameData.PlayerData _playerData;


    public uint livesLeft()
    {
        return _livesLeft;
    }

    public void looseALife()
    {
        // Stops at 0, since decrementing a uint below zero would wrap to its largest value.
        if (_livesLeft < 1)
        {
            return;
        }
        _livesLeft--;
        setLifeCounter(_livesLeft);
    }
    void Update()
    {
    }

    void Awake()
    {
        setChildren(false);
        displayJoinPrompt(false);
        airnergyText = chargeText.transform.parent.GetComponent<Animator>();
        AirnergyBarBorder = superchargeBar.transform.parent.GetComponent<Animator>();
    }

    public void gainALife()
    {
        // Lives never go above the maximum given to set.
        if (_livesLeft >= _maxLifeCount)
        {
            return;
        }
        _livesLeft++;
        setLifeCounter(_livesLeft);

    }
    public void resetLifeCount()
    {
        _livesLeft = _maxLifeCount;
        setLifeCounter(_livesLeft);
    }

    //score
    public void setScore(float value_)
    {
        setPointsCounter(value_);
    }
    public void increaseScore(float value_)
    {
        _pointCounter.increaseValue(value_);
    }
    void setPointsCounter(float value_)
    {
        _pointCounter.setValue(value_);
    }

    void setLifeCounter(uint value_)
    {
        _lifeCounter.setValue(value_);
    }
    /// <summary>
    /// Values below 1 fill only the energy bar. At 1 or more, the energy bar is full and the excess
    /// goes to supercharge, so 1.4 gives a full energy bar and a supercharge fill of 0.4.
    /// </summary>
    public void updateBarValue(float newValue_)
    {


        if (newValue_ < 1.0f)
        {
            airnergyBar.fillAmount = newValue_;
            superchargeBar.fillAmount = 0.0f;
        }

        else if (newValue_ >= 1.0f)
        {
            airnergyBar.fillAmount = 1f;
            superchargeBar.fillAmount = newValue_ - 1.0f;
        }
    }
    public void addToInventory(BasePowerupClass powerup_)
    {
        addToInventory(powerup_.previewImage);
    }

    /// <summary>
    /// A held pickup replaces the portrait, and clearInventory swaps them back.
    /// </summary>
    public void addToInventory(Sprite img_)
    {
        pickupPic.enabled = true;
        charPortrait.enabled = false;
        pickupPic.sprite = img_;
    }
    public void clearInventory()
    {
        pickupPic.enabled = false;
        charPortrait.enabled = true;
    }

    /// <summary>
    /// Turns on the supercharged animation state; disCharge turns it off again.
    /// </summary>
    public void charge()
    {
        chargeText.SetActive(true);
        airnergyText.SetBool("isSupercharged", true);
        AirnergyBarBorder.SetBool("isSupercharged", true);

    }


    /// <summary>
    /// Claiming twice does nothing. Claiming shows the occupied content and hides the join prompt.
    /// </summary>
    public void claimGUI()
    {
        if (isClaimed) { return; }

        isClaimed = true;

        setChildren(true);
        displayJoinPrompt(false);
        //show this gui accordingly
    }
    void setChildren(bool claimed_)
    {
        _showWhenOccuppied.SetActive(claimed_);
    }
    public void displayJoinPrompt(bool value_)
    {
        _joinPrompt.SetActive(value_);
    }
    public void vacateGUI()
    {
        if (!isClaimed) { return; }

        isClaimed = false;
        setChildren(false);
    }


    void shakeRectTransform(RectTransform trans_)
    {
        // Rotation is reset before rotating, so the random angles do not add up between calls.
        trans_.rotation = Quaternion.identity;
        trans_.Rotate(new Vector3(0.0f, 0.0f, shakeIntensity * Random.Range(-1.0f, 1.0f)));
        var foffset = new Vector2(shakeIntensity * Random.Range(-1.0f, 1.0f), shakeIntensity * Random.Range(-1.0f, 1.0f));
        // The same offset on both corners moves the rect without changing its size.
        trans_.offsetMax = foffset;
        trans_.offsetMin = foffset;
    }

    void resetRectTransform(RectTransform trans_)
    {
        // Clears the rotation and offsets so the rect fills its anchors again.
        trans_.rotation = Quaternion.identity;
        trans_.offsetMin = Vector2.zero;
        trans_.offsetMax = Vector2.zero;
    }

    public void disCharge()
    {

        resetRectTransform(airnergyBar.transform.parent.GetComponent<RectTransform>());
        resetRectTransform(chargeText.GetComponent<RectTransform>());


        airnergyText.SetBool("isSupercharged", false);
        AirnergyBarBorder.SetBool("isSupercharged", false);
        chargeText.SetActive(false);

    }

    /// <summary>
    /// Resets lives to the maximum and the score to 0, then refreshes the portrait from the player
    /// data.
    /// </summary>
    public void set(uint maxLife_, Gameplay.GameData.PlayerData playerData_, Gameplay.WinCondition con_)
    {
        _playerData = playerData_;
        _condition = con_;
        _livesLeft = maxLife_;
        _maxLifeCount = maxLife_;
        setLifeCounter(_livesLeft);

        _lifeCounter.transform.parent.gameObject.SetActive(_maxLifeCount != 0);

        setPointsCounter(0f);

        updatePortrait();

        // Only players on a team get a team background; otherwise the existing sprite stays.
        if (playerData_.team != Gameplay.Team.NO_TEAM)
        {

            _background.sprite = GlobalVariables.instance.getInGameGUIBS(playerData_.team);
        }

    }
    public void updatePortrait()
    {
        // playerIndex is treated as starting at 1, so player 1 takes previewPortraits[0].
        charPortrait.sprite = GlobalVariables.instance.getCharacterData(_playerData.characterIndex).skins[_playerData.skinIndex].previewPortraits[_playerData.playerIndex - 1];
    }
}
