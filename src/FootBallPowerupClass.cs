using UnityEngine;

/// <summary>
/// The nootball. Players swallow it with their shield and spit it out; the last one to spit it
/// gets the goal.
/// </summary>
public class FootBallPowerupClass : BasePowerupClass
{
    [SerializeField]
    private float _suckDelay = 0.5f;
    private float _lastSpitTime = float.NegativeInfinity;

    public PlayerClass lastUser
    {
        get { return owner; }
    }

    /// <summary>
    /// The speed it is spat out with.
    /// </summary>
    public float maxSpeed
    {
        get { return GlobalVariables.instance.footballMaxSpeed; }
    }

    /// <summary>
    /// A ball just spat out can't be swallowed again for _suckDelay seconds.
    /// </summary>
    public bool canBeSucked
    {
        get { return Time.time - _lastSpitTime >= _suckDelay; }
    }

    public Vector3 getPosition()
    {
        return transform.position;
    }

    public void OnSpit(PlayerClass spitter_)
    {
        set(spitter_);
        _lastSpitTime = Time.time;
    }
}
