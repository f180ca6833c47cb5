using UnityEngine;

/// <summary>
/// The anchor: it falls, and where it first lands a shock wave blows the other players near it
/// away. It is gone anchorDuration seconds after it is used.
/// </summary>
public class AnchorPowerupClass : BasePowerupClass
{
    private bool _landed = false;

    public override void activate()
    {
        base.activate();
        Destroy(gameObject, GlobalVariables.instance.anchorDuration);
    }

    /// <summary>
    /// Players are not ground: it is used from inside its user.
    /// </summary>
    void OnCollisionEnter(Collision collision_)
    {
        if (_landed || collision_.gameObject.GetComponent<PlayerClass>() != null)
        {
            return;
        }
        _landed = true;
        GlobalVariables gv = GlobalVariables.instance;
        pushPlayers(gv.anchorShockWaveBaseForce, gv.anchorShockWaveRadius, gv.onHitByAnchorCtrlVib, false);
    }
}
