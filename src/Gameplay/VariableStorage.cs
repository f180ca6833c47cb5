/// <summary>
/// Block, island, team and end-condition enumerations shared by gameplay code.
/// </summary>
public enum BlockType { BASE_BLOCK, MOVING_BLOCK, SPAWN_POINT, SHOOTY_BLOCK, SPRINGY_BLOCK, PICKUP_SPAWN_POINT, GOAL_POST, GOAL_WALL }

public enum IslandType { BASE_ISLAND, SPRINGY_ISLAND, MOVING_ISLAND, GOAL_ISLAND }

namespace Gameplay
{
    public enum Team { RED_TEAM, BLUE_TEAM, NO_TEAM }

    public enum GameOverCondition { SCORE, LIVES }

    /// <summary>
    /// SettingsSetupClass.winCondition yields LIVES when starting lives exceed zero, otherwise
    /// SCORE.
    /// </summary>
    public enum WinCondition { SCORE, LIVES }
}
