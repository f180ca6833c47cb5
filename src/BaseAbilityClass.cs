using System.Linq;

using UnityEngine;
using UnityEngine.Events;

using MyInput;

/// <summary>
/// UnityEvent subclasses need a concrete non-generic type to be created and serialised.
/// </summary>
public class StringEvent : UnityEvent<string> { }

public abstract class BaseAbilityClass : MonoBehaviour
{
    public enum AbilityType
    {
        JUMP,
        SHOOT,
        SUCK,
        USE_PICKUP,
        CHARGE,
        TAUNT1,
        TAUNT2
    }

    /// <summary>
    /// Per-ability usage counter. Listeners get a string naming what changed, here UpdateUseTime.
    /// </summary>
    public abstract class UsageData
    {
        public const string UpdateUseTime = "updateUseTimeByOne";
        private int _useTimes = 0;
        private StringEvent _onDataUpdated;

        public UsageData()
        {
            _onDataUpdated = new StringEvent();
        }

        public void addDataUpdatedEventListener(UnityAction<string> a_)
        {
            _onDataUpdated.AddListener(a_);
        }

        public void removeDataUpdatedEventListener(UnityAction<string> a_)
        {
            _onDataUpdated.RemoveListener(a_);
        }

        protected void OnUpdate(string str_)
        {
            _onDataUpdated.Invoke(str_);
        }

        public void increaseUseTimes()
        {
            _useTimes += 1;
            OnUpdate(UpdateUseTime);
        }

        public int getUseTimes()
        {
            return _useTimes;
        }

        public virtual string ToString()
        {
            // Concatenating with the empty string turns the count into text, so 3 becomes "3".
            return string.Empty + _useTimes;
        }

        public virtual void reset()
        {
            _useTimes = 0;
        }

    }

    private PlayerClass _owner;
    [SerializeField]
    private int _silenced;


    public abstract UsageData abilityData { get; protected set; }
    
    public abstract AbilityType typeOfAbility { get; }
    protected abstract string TriggerName { get; }
    public abstract Action AssociatedButton { get; }

    protected abstract void OnSet(PlayerClass owner_);

    /// <summary>
    /// Silencing counts up, so n silences need n unsilences. Unsilencing never goes below zero.
    /// Silencing also cuts short an active use.
    /// </summary>
    public bool Silenced { get { return _silenced != 0; } private set { if (value) { _silenced += 1; if (IsActive) deactivate(); } else { _silenced = Mathf.Max(_silenced - 1, 0); } } }
    /// <summary>
    /// Timed form. Adds one silence now and removes one after duration_ seconds through Invoke.
    /// </summary>
    public void Silence(float duration_) { Silence(true); Invoke("unSilence", duration_); }
    void unSilence() { Silence(false); }

    /// <summary>
    /// Silences ability. Can be added multiple times to a single ability, needing the same amount of unsilences.
    /// </summary>
    public void Silence(bool value_) { Silenced = value_; }

    /// <summary>
    /// Clears every stacked silence at once, but doesn't cancel pending unSilence invokes.
    /// </summary>
    public void resetSilenced()
    {
        _silenced = 0;
    }

    /// <summary>
    /// The duration of the ability.
    /// </summary>
    public virtual float Duration { get { return 0; } }
    /// <summary>
    /// If ability is being used.
    /// </summary>
    public bool IsActive { get; private set; }
    /// <summary>
    /// The timestamp for when ability was last used.
    /// </summary>
    public float LastUseTime { get; private set; }
    /// <summary>
    /// The timestamp for last time the ability was activated.
    /// </summary>
    public float StartTime { get; private set; }
    /// <summary>
    /// The owner of this ability.
    /// </summary>
    public PlayerClass Owner { get { return _owner; } }
    /// <summary>
    /// The length of the cooldown for this ability.
    /// </summary>
    protected virtual float Cooldown { get { return 0; } }

    /// <summary>
    /// Check if ability can be activated.
    /// </summary>
    /// <returns>If ability is activatable.</returns>
    public virtual bool canUse() { return Time.time - LastUseTime > Cooldown && !IsActive && !Silenced; }
    /// <summary>
    /// Assign an owner to the ability. Owner must be set to be able to execute ability.
    /// </summary>
    /// <param name="owner_">The player with this ability.</param>
    public void set(PlayerClass owner_)
    {
        _owner = owner_;
        LastUseTime = 0;
        OnSet(owner_);

        // The owner must have statistics by the time set is called, because it is reached right
        // after OnSet.
        _owner.statistics.OnAbilitySet(this);
    }

    protected virtual void OnStart() { }
    protected virtual void OnUpdate() { }
    protected virtual void OnFixedUpdate() { }

    void Start()
    {
        // OnStart needs an owner. Until set is called, Start retries every 0.1 seconds.
        if (_owner == null)
        {
            Invoke("Start", 0.1f);
            return;
        }
        OnStart();
    }
    void Update() { OnUpdate(); }
    void FixedUpdate() { OnFixedUpdate(); }

    /// <summary>
    /// Invoked when ability is activated.
    /// </summary>
    protected virtual void OnActivate() { }
    /// <summary>
    /// Call to activate ability.
    /// </summary>
    public void activate()
    {
        // Counts the use and raises the data event before the animation and OnActivate.
        abilityData.increaseUseTimes();
        IsActive = true;
        Owner.animator.SetTrigger(TriggerName);
        OnActivate();
        StartTime = Time.time;
    }

    /// <summary>
    /// Invoked when ability is deactivated.
    /// </summary>
    protected virtual void OnDeactivate() { }
    /// <summary>
    /// Call to deactivate ability. Also invoked internally on events like player death. Use only if you want to deactivate the ability instantly.
    /// </summary>
    public void deactivate()
    {
        IsActive = false;
        // The cooldown begins here, at deactivation, not at activation.
        LastUseTime = Time.time;
        OnDeactivate();
    }


    public virtual void OnPlayerDeath()
    {
        if (IsActive) deactivate();
    }

    /// <summary>
    /// Destroy and disable end an active use first, so OnDeactivate always runs before teardown.
    /// </summary>
    void OnDestroy() { if (IsActive) deactivate(); OnOnDestroy(); }
    public virtual void OnOnDestroy() { }

    void OnDisable() { if (IsActive) deactivate(); OnOnDisable(); }
    protected virtual void OnOnDisable() { }

}
