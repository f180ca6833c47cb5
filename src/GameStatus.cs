/// <summary>
/// Overall lifecycle states a game moves through, from starting to over.
/// </summary>
public enum GameStatus { STARTING, RUNNING, PAUSED, OVER}
