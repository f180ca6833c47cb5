/*
 * Drives a per-player aim indicator. Each frame it rotates the arrow to the player's look vector,
 * fills the arrow images from the player's energy, jitters the arrow while any shake source is
 * active, and shows jump pips from the player's jump ability. The component stays disabled until
 * set() supplies a player and records the arrow's rest position. Shakes come from timed entries
 * counted down every frame and from keyed permanent entries that last until stopShake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyCollections;
using System.Linq;

public class PlayerFollowingUIController : MonoBehaviour {

    [SerializeField]
    private float _lineWidth;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Image _normalArrow;
    [SerializeField]
    private Image _chargedArrow;
    [SerializeField]
    private Image _upperPip;
    [SerializeField]
    private Image _lowerPip;
    private PlayerClass _player;
    private JumpAbility _playerJumpAbility;

    /// <summary>
    /// Each Pair holds remaining seconds in first and intensity in second.
    /// </summary>
    private List<Pair<float, float>> _timedShakeValues = new List<Pair<float, float>>();
    /// <summary>
    /// Keyed intensities; SortedList.Add throws on a duplicate key, so each key must be stopped
    /// before it is reused.
    /// </summary>
    private SortedList<string, float> _permanentShakeValues = new SortedList<string, float>();

    private Vector3 _startPos = Vector3.zero;

    public bool Shaking
    {
        get
        {
            return (_timedShakeValues.Count + _permanentShakeValues.Count > 0) ;
        }
    }

    /// <summary>
    /// _player is not serialized, so it is null here and the component stays off until set()
    /// enables it.
    /// </summary>
    void Awake()
    {
        if (_player == null)
        {
            enabled = false;
        }
    }

    public void Shake(float duration_, float intensity_)
    {
        if (duration_ <= 0)
        {
            Debug.LogError("cannot shake arrow for 0 seconds. Use the other function");
        }
        // A non-positive duration is logged but still added; it is removed on the next Update
        // tick.
        _timedShakeValues.Add(new Pair<float, float>(duration_, intensity_));
    }

    public void Shake(string key_, float intensity_)
    {
        _permanentShakeValues.Add(key_, intensity_);
    }

    public void stopShake(string key_)
    {
        // Removing a key that is not present does nothing.
        _permanentShakeValues.Remove(key_);
    }

    public void set(PlayerClass player_)
    {
        enabled = true;
        _player = player_;
        // Rest position used to undo shake offsets; calling set while shaking would record a
        // displaced position.
        _startPos = _normalArrow.transform.parent.localPosition;
        setJumpAbility();
    }

    private void setJumpAbility()
    {
        // Update retries this lookup every frame while the result is null.
        _playerJumpAbility = _player.getAbility<JumpAbility>(BaseAbilityClass.AbilityType.JUMP);
        
    }

	// Update is called once per frame
	void Update ()
    {
        setChargeLevel(_player.currentEnergy);
        
        Vector2 lookVector = _player.lookVector;

        updateAim(lookVector);
        
        
        
        

        // Forces the parent to face world back every frame, whatever the owner's rotation.
        transform.parent.rotation = Quaternion.LookRotation(Vector3.back);

        setSide(lookVector);

        
        if (Shaking)
        {
            doShake();
        }
        else
        {
            _normalArrow.transform.parent.localPosition = _startPos;
        }
        

        float dt = Time.deltaTime;
        //shake tick
        for (int i = 0; i < _timedShakeValues.Count; i++)
        {
            // This assignment through the list indexer compiles only because Pair is a reference
            // type, so the stored entry itself is decremented.
            _timedShakeValues[i].first -= dt;
            if (_timedShakeValues[i].first <= 0f)
            {
                _timedShakeValues.RemoveAt(i);
                // Steps back so the element shifted into slot i is not skipped; e.g. entries 0.01s
                // and 1s with dt 0.02: the first is removed and the 1s entry is then ticked at
                // index 0.
                i--;
            }
        }

        if (_playerJumpAbility == null)
        {
            setJumpAbility();
        }

        // Pips update only once the ability is found and both pip images are assigned.
        if (_playerJumpAbility != null && _upperPip != null && _lowerPip != null)
        {
            _upperPip.enabled = _playerJumpAbility.canDoubleJump;
            _lowerPip.enabled = _playerJumpAbility.canNormalJump;
        }
        
    }

    private void doShake()
    {
        float timedSumShake = _timedShakeValues.Select(x => x.second).Sum();
        float permanentSumShake = _permanentShakeValues.Select(x => x.Value).Sum();
        float sumShake = timedSumShake + permanentSumShake;
        // Resets to rest before offsetting, so the jitter does not accumulate across frames.
        _normalArrow.transform.parent.localPosition = _startPos;
        
        Transform normalTrans = _normalArrow.transform.parent;
        //apply some shakey stuff
        normalTrans.localPosition += new Vector3(
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f)).normalized
            * 
            Random.Range(0, sumShake);
    }

    private void setSide(Vector2 lookVector_)
    {
        RectTransform rect = GetComponent<RectTransform>();
        
        bool atOrRight = lookVector_.x > 0f;
        
    }

    /// <summary>
    /// Charge runs 0 to 2; above 1 the charged arrow takes the excess and the normal arrow shrinks
    /// from the top. E.g. 1.5 gives background 1, charged 0.5 and normal 0.5 minus line width. 0.6
    /// gives background 0, charged 0 and normal 0.6 minus line width, filled from the bottom.
    /// </summary>
    public void setChargeLevel(float charge_)
    {
        if (!(0 <= charge_ && charge_ <= 2f))
        {
            // Out-of-range values are only logged; the fills are still computed.
            Debug.LogError("must pass value between 0 and 2");
        }



        bool hasCharge = (charge_ > 1f);
        float bgFill = hasCharge ? 1 : 0;
        float chargeFill = Mathf.Max(0f,charge_ - 1);
        float normalFill = (hasCharge ? 1 - chargeFill : Mathf.Min(1f,charge_)) - _lineWidth;

        
        _background.fillAmount = bgFill;
        _normalArrow.fillOrigin = hasCharge ? (int)Image.OriginVertical.Top : (int)Image.OriginVertical.Bottom;
        _normalArrow.fillAmount = normalFill;
        _chargedArrow.fillAmount = chargeFill;

        
        
    }

    public void updateAim(Vector2 aimVector_)
    {
        // Angle from left is 0–180 and its sign follows whether the aim points upward. E.g. (0,1)
        // gives +90, (0,-1) gives -90, and (1,0) gives -180.
        float angle = Vector2.Angle(Vector2.left, aimVector_);
        bool top = Vector2.Angle(Vector2.up, aimVector_) < 90f;
        RectTransform rect = GetComponent<RectTransform>();
        rect.localRotation = Quaternion.Euler(new Vector3(0f,0f, (top ? 1f : -1f) * angle));
    }
}
