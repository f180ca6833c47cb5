using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One player's record for a match: points, kills, the usage data of every ability and a few
/// movement counters. It outlives the player object, so a respawned player goes on with the same
/// record. Every change is told to the listeners with a string naming it.
/// </summary>
public class PlayerStatistics
{
    public class StatisticsEvent : UnityEvent<PlayerStatistics, string> { }

    public const string didOneKillEvent = "didOneKill";
    public const string addPointsEvent = "addPoints";
    public const string addLedgeGrabEvent = "addOneLedgeGrab";
    public const string addFingerStompEvent = "addOneFingerStomp";
    public const string addAirTimeEvent = "addAirTime";

    private float _points = 0;
    private int _kills = 0;
    private int _ledgeGrabs = 0;
    private int _fingerStomps = 0;
    private float _longestAirTime = 0;
    // Players who never died for good rank first when sorted by time of death.
    private float _timeOfDeath = float.PositiveInfinity;
    private Dictionary<BaseAbilityClass.AbilityType, BaseAbilityClass.UsageData> _abilityData = new Dictionary<BaseAbilityClass.AbilityType, BaseAbilityClass.UsageData>();
    private StatisticsEvent _onStatisticsUpdated = new StatisticsEvent();
    private PlayerEvent _onScoreUpdated = new PlayerEvent();

    /// <summary>
    /// Points are kept with their fractions (King of the Hill pays a little every frame) and shown
    /// as whole points, so 0.6 + 0.6 reads 1.
    /// </summary>
    public int Points
    {
        get { return (int)_points; }
    }

    /// <summary>
    /// Told by the player whose points changed (PlayerClass.givePoints).
    /// </summary>
    public PlayerEvent OnScoreUpdated
    {
        get { return _onScoreUpdated; }
    }

    public void addStatisticsUpdatedListener(UnityAction<PlayerStatistics, string> a_)
    {
        _onStatisticsUpdated.AddListener(a_);
    }

    private void OnUpdate(string str_)
    {
        _onStatisticsUpdated.Invoke(this, str_);
    }

    public void addPoints(float points_)
    {
        _points += points_;
        OnUpdate(addPointsEvent);
    }

    public void addKill()
    {
        _kills += 1;
        OnUpdate(didOneKillEvent);
    }

    public int getKillCount()
    {
        return _kills;
    }

    public void addLedgeGrab()
    {
        _ledgeGrabs += 1;
        OnUpdate(addLedgeGrabEvent);
    }

    public int getLedgeGrabCount()
    {
        return _ledgeGrabs;
    }

    public void addFingerStomp()
    {
        _fingerStomps += 1;
        OnUpdate(addFingerStompEvent);
    }

    public int getFingerStompCount()
    {
        return _fingerStomps;
    }

    /// <summary>
    /// Records one stretch in the air, in seconds; only the longest is kept.
    /// </summary>
    public void addAirTime(float airTime_)
    {
        _longestAirTime = Mathf.Max(_longestAirTime, airTime_);
        OnUpdate(addAirTimeEvent);
    }

    public float longestAirTime()
    {
        return _longestAirTime;
    }

    /// <summary>
    /// Counted by the pickup ability's own data; 0 while the player has none.
    /// </summary>
    public int pickupsUsed()
    {
        BaseAbilityClass.UsageData data = getAbilityData(BaseAbilityClass.AbilityType.USE_PICKUP);
        return data != null ? data.getUseTimes() : 0;
    }

    /// <summary>
    /// Set only for a player who is out for good; the others keep positive infinity.
    /// </summary>
    public void setTimeOfDeath(float time_)
    {
        _timeOfDeath = time_;
    }

    public float getTimeOfDeath()
    {
        return _timeOfDeath;
    }

    /// <summary>
    /// Null when no ability of that type has been set with this record.
    /// </summary>
    public BaseAbilityClass.UsageData getAbilityData(BaseAbilityClass.AbilityType type_)
    {
        BaseAbilityClass.UsageData data;
        _abilityData.TryGetValue(type_, out data);
        return data;
    }

    /// <summary>
    /// Keeps the ability's data and passes its updates on. A respawned player's abilities fetch the
    /// kept data in OnSet, so data of a type already kept is the same object and is not listened to
    /// twice.
    /// </summary>
    public void OnAbilitySet(BaseAbilityClass ability_)
    {
        if (!_abilityData.ContainsKey(ability_.typeOfAbility))
        {
            _abilityData.Add(ability_.typeOfAbility, ability_.abilityData);
            ability_.abilityData.addDataUpdatedEventListener(OnUpdate);
        }
    }

    public void clearAbilityData()
    {
        foreach (BaseAbilityClass.UsageData data in _abilityData.Values)
        {
            data.removeDataUpdatedEventListener(OnUpdate);
        }
        _abilityData.Clear();
    }
}
