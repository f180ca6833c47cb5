using UnityEngine.Events;

/// <summary>
/// Event that broadcasts a team, e.g. when its score changes.
/// </summary>
public class TeamEvent : UnityEvent<Gameplay.Team>
{
}
