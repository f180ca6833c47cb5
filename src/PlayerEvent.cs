using UnityEngine.Events;

/// <summary>
/// Event that broadcasts a player, e.g. when it spawns, dies or joins a running match.
/// </summary>
public class PlayerEvent : UnityEvent<PlayerClass>
{
}
