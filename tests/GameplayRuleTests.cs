using System;
using System.Collections.Generic;
using Gameplay;
using Gameplay.Gamemodes;
using Gameplay.Gamemodes.KingOfTheHill;
using Gameplay.Gamemodes.Nootball;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The match rules that hold without a level: character choice, a player's record, the gamemode
/// prefabs, the nootball and the collision dispatcher. Each test starts the player's own setup in a
/// fresh working directory.
/// </summary>
public class GameplayRuleTests : PlayerSession
{
    public GameplayRuleTests()
    {
        PlayerHost.Setup();
    }

    [Fact]
    public void CharacterChoiceWrapsBothWaysOverThePlayerPrefabs()
    {
        int last = GlobalVariables.instance.playerPrefabs.Length - 1;
        GameData.PlayerData data = new GameData.PlayerData(last, 1, 1, 0, Team.NO_TEAM);
        data.nextCharacter();
        Assert.Equal(0, data.characterIndex);
        data.previousCharacter();
        Assert.Equal(last, data.characterIndex);
    }

    [Fact]
    public void RecordKeepsPointFractionsTheLongestAirTimeAndRanksSurvivorsFirst()
    {
        PlayerStatistics statistics = new PlayerStatistics();
        List<string> events = new List<string>();
        statistics.addStatisticsUpdatedListener((s, e) => events.Add(e));

        statistics.addPoints(0.6f);
        Assert.Equal(0, statistics.Points);
        statistics.addPoints(0.6f);
        Assert.Equal(1, statistics.Points);

        statistics.addAirTime(2f);
        statistics.addAirTime(1f);
        Assert.Equal(2f, statistics.longestAirTime());

        // the kill event is what TootmoreBlendshapeController listens for
        statistics.addKill();
        Assert.Equal(1, statistics.getKillCount());
        Assert.StartsWith("didOneKill", events[events.Count - 1]);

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
    public void EachGamemodeTypeGivesALiveInstanceOfItsOwnMode()
    {
        Gamemode[] modes =
        {
            Gamemode.getGamemodeInstance<DeathmatchGamemode>(GamemodeType.DEATHMATCH),
            Gamemode.getGamemodeInstance<KingoftheHillGamemode>(GamemodeType.KING_OF_THE_HILL),
            Gamemode.getGamemodeInstance<NootballGamemode>(GamemodeType.NOOTBALL),
        };
        GamemodeType[] types = (GamemodeType[])Enum.GetValues(typeof(GamemodeType));
        Assert.Equal(types.Length, modes.Length);
        for (int i = 0; i < types.Length; i++)
        {
            Assert.Equal(types[i], modes[i].Type);
            // a clone of the prefab, so it is updated and carries the prefab's settings
            Assert.Contains(modes[i].gameObject, EngineHost.SceneObjects());
            Assert.NotNull(modes[i].ScoreData);
        }
    }

    [Fact]
    public void ASpatBallCannotBeSuckedForTheDelayAndTellsItsDestroy()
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

        // the nootball mode respawns the ball when its dispatcher reports the destroy
        CollisionMessageDispatcher dispatcher = ball.gameObject.AddComponent<CollisionMessageDispatcher>();
        CollisionMessageDispatcher destroyed = null;
        dispatcher.OnMessageDispatcherDestroyCallback.AddListener(d => destroyed = d);
        Object.Destroy(ball.gameObject);
        EngineHost.Step();
        Assert.Same(dispatcher, destroyed);
    }
}
