using System.Linq;
using UnityEngine;
using MyCollections;

/// <summary>
/// Something a player can hold and use: what a pickup stores, and the nootball.
/// </summary>
public class BasePowerupClass : MonoBehaviour
{
    public enum PowerupType
    {
        BOMB,
        ANCHOR,
        FOOTBALL
    }

    [SerializeField]
    private PowerupType _type;
    [SerializeField]
    private Sprite _previewImage;
    private PlayerClass _owner;

    public PowerupType type
    {
        get { return _type; }
    }

    /// <summary>
    /// Shown in the holder's inventory slot.
    /// </summary>
    public Sprite previewImage
    {
        get { return _previewImage; }
    }

    /// <summary>
    /// The player who holds or last used it; null for nobody.
    /// </summary>
    public PlayerClass owner
    {
        get { return _owner; }
    }

    public virtual void set(PlayerClass owner_)
    {
        _owner = owner_;
    }

    /// <summary>
    /// Puts the powerup into play as a loose object of the level, so it is removed once it leaves
    /// the level.
    /// </summary>
    public virtual void activate()
    {
        LevelClass.Instance.looseObjects.Add(gameObject);
    }

    /// <summary>
    /// Pushes each living player within radius_ away from the powerup, less with distance, as a hit
    /// by the owner (the owner itself, when asked, as a hit by nobody), and vibrates their controllers.
    /// </summary>
    protected void pushPlayers(float force_, float radius_, FloatyTuple vibration_, bool hitsOwner_)
    {
        foreach (PlayerClass player in LevelClass.Instance.activePlayers.ToArray())
        {
            if (!player.isAlive() || (player == _owner && !hitsOwner_) || Vector3.Distance(player.transform.position, transform.position) > radius_)
            {
                continue;
            }
            player.applyExplosionForce(force_, transform.position, radius_, 1f, ForceMode.Force);
            player.OnAttacked(player == _owner ? null : _owner, gameObject, player.transform.position - transform.position, force_, false);
            player.InputInstance.vibrateController(vibration_);
        }
    }
}
