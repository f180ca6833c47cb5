using UnityEngine;

/// <summary>
/// The bomb: a loose body that shots push (it is tagged Bomb). When its fuse has burnt down it
/// blows every player near it away, the user too, shakes the camera and is gone.
/// </summary>
public class BombPowerupClass : BasePowerupClass
{
    public override void activate()
    {
        base.activate();
        Invoke("explode", GlobalVariables.instance.bombPowerupFuseTime);
    }

    private void explode()
    {
        GlobalVariables gv = GlobalVariables.instance;
        pushPlayers(gv.bombPowerupExplosionForce, gv.bombPowerupExplosionRadius, gv.onHitByBombCtrlVib, true);
        Camera.main.GetComponent<CameraController>().ShakeCamera(gv.bombPowerupSHDuration, gv.bombPowerupSHIntensity);
        Destroy(gameObject);
    }
}
