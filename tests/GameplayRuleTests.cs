using Gameplay;
using Gameplay.Gamemodes;
using Gameplay.Gamemodes.Nootball;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The match rules that hold without a level and that no job's test reaches: a player's record and
/// the nootball. Each test starts the player's own setup in a fresh working directory.
/// </summary>
public class GameplayRuleTests : PlayerSession
{
    public GameplayRuleTests()
    {
        PlayerHost.Setup();
    }

    [Fact]
    public void RecordKeepsTheLongestAirTimeAndRanksSurvivorsFirst()
    {
        PlayerStatistics statistics = new PlayerStatistics();
        statistics.addAirTime(2f);
        statistics.addAirTime(1f);
        Assert.Equal(2f, statistics.longestAirTime());

        // LevelClass ranks by descending time of death: a survivor is above one out at any time
        PlayerStatistics survivor = new PlayerStatistics();
        statistics.setTimeOfDeath(1000f);
        Assert.True(survivor.getTimeOfDeath() > statistics.getTimeOfDeath());
    }

    [Fact]
    public void PickupsUsedGoOnOverARespawnAndAreClearedWithTheCharacter()
    {
        PlayerStatistics statistics = new PlayerStatistics();
        Assert.Equal(0, statistics.pickupsUsed());
        int updates = 0;
        statistics.addStatisticsUpdatedListener((s, e) => updates++);

        // the same record set on a first player and on its respawned copy, as LevelClass does
        for (int life = 1; life <= 2; life++)
        {
            PlayerClass player = Object.Instantiate(GlobalVariables.instance.playerPrefabs[0]).GetComponent<PlayerClass>();
            player.set(new GameData.PlayerData(0, 1, 1, 0, Team.NO_TEAM), null, statistics);
            player.getAbility<UsePickupAbility>(BaseAbilityClass.AbilityType.USE_PICKUP).abilityData.increaseUseTimes();
            Assert.Equal(life, statistics.pickupsUsed());
            Assert.Equal(life, updates);
        }

        // a character change in the setup menu starts the ability data over
        statistics.clearAbilityData();
        Assert.Equal(0, statistics.pickupsUsed());
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ASpatBallCannotBeSuckedForTheDelay()
    {
        FootBallPowerupClass prefab = Fields.Get<FootBallPowerupClass>(Resources.Load<NootballGamemode>(Gamemode.GAMEMODE_RESOURCES_PATH + GamemodeType.NOOTBALL), "_footballPrefab");
        FootBallPowerupClass ball = Object.Instantiate(prefab.gameObject).GetComponent<FootBallPowerupClass>();
        Assert.True(ball.canBeSucked);

        ball.OnSpit(null);
        Assert.False(ball.canBeSucked);
        EngineHost.Run(0.3f);
        Assert.False(ball.canBeSucked);
        EngineHost.Run(0.3f);
        Assert.True(ball.canBeSucked);
    }
}
