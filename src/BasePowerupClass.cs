using UnityEngine;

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
}
