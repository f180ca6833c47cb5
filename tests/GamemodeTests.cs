using System;
using System.Linq;
using Gameplay;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// King of the Hill, Nootball and the score screen, started from New Game and played by typed
/// commands. Each test runs in a fresh working directory holding one custom level, "Hills": two
/// islands with a gap between them and the spawns in the order left, right, left, right.
/// </summary>
public class GamemodeTests : PlayerSession
{
    private static readonly string[] NO_POINTS_LIMIT = { "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "padhold 1 DPAD_LEFT", "wait 1", "padrelease 1 DPAD_LEFT" };

    public GamemodeTests()
    {
        customLevel("Hills", new[] { "NAME: Hills", "CAMERA_OFFSET: 32", "ENVIRONMENT: Grassland" }
            .Concat(island(-8, -1)).Concat(island(1, 8))
            .Concat(new[] { -6, 6, -3, 3 }.SelectMany(x => new[] { "ISLAND: BASE_ISLAND", "BLOCK: SPAWN_POINT(" + x + ".0, 1.0, 0.0); NO_TEAM" })));
        newGame();
    }

    private static string[] island(int from, int to)
    {
        return new[] { "ISLAND: BASE_ISLAND" }.Concat(Enumerable.Range(from, to - from + 1).Select(x => "BLOCK: BASE_BLOCK(" + x + ".0, 0.0, 0.0)Grassland_Default_0;")).ToArray();
    }

    private static string[] columns()
    {
        return run("show").Split('\n').Where(l => l.StartsWith("column ")).ToArray();
    }

    /// <summary>Runs the game until the condition holds (at most a minute); returns what it printed.</summary>
    private static string waitFor(Func<bool> condition)
    {
        string printed = "";
        for (int i = 0; i < 1200 && !condition(); i++)
        {
            printed += run("wait 0.05");
        }
        Assert.True(condition());
        return printed;
    }

    /// <summary>
    /// On New Game: the mode `downs` below Deathmatch, its settings, the level `rights` along, the
    /// pads that join, then `choices`, all ready, and start; returns when the countdown is over.
    /// </summary>
    private static LevelClass startMatch(int downs, string[] settings, int rights, int pads, params string[] choices)
    {
        run(Enumerable.Repeat("pad 1 DPAD_DOWN", downs).ToArray());
        run("pad 1 A");
        run(settings);
        run("pad 1 A", "wait 0.1");
        run(Enumerable.Repeat("pad 1 LSTICK_RIGHT", rights).ToArray());
        run("pad 1 A", "wait 0.1");
        string[] join = Enumerable.Range(1, pads).Select(p => "pad " + p + " A").ToArray();
        run(join);
        run("wait 0.5");
        run(choices);
        run(join);
        run("wait 0.1", "pad 1 A", "pad 1 A");
        waitFor(() => LevelClass.Instance.Status == GameStatus.RUNNING);
        return LevelClass.Instance;
    }

    private static LevelClass kingOfTheHill(string[] settings, int pads = 2)
    {
        return startMatch(1, settings, 1, pads);
    }

    /// <summary>Red player 1 against blue player 2 on Pitch.</summary>
    private static LevelClass nootball(params string[] settings)
    {
        return startMatch(2, settings, 0, 2, "pad 2 DPAD_DOWN");
    }

    /// <summary>-1 when the flag stands on the left island, 1 on the right, 0 when there is none.</summary>
    private static int hillSide()
    {
        string flag = line("flag at (");
        return flag == null ? 0 : flag.StartsWith("flag at (-") ? -1 : 1;
    }

    private static void waitForHill()
    {
        waitFor(() => hillSide() != 0);
    }

    /// <summary>Sets a player down on the floor at x (the left island is x &lt; 0, the right x &gt; 0).</summary>
    private static void put(int player, float x)
    {
        LevelClass.Instance.players[player - 1].transform.position = new Vector3(x, 2, 0);
    }

    private static int points(int player)
    {
        return LevelClass.Instance.players[player - 1].statistics.Points;
    }

    /// <summary>Pitch's pickup spawn point is at (0, 8); the ball falls from there.</summary>
    private static void assertBallOnTheSpawnPoint()
    {
        Assert.StartsWith("ball at (0.00, ", line("ball at"));
        Assert.InRange(UnityEngine.Object.FindObjectsOfType<FootBallPowerupClass>().FirstOrDefault().transform.position.y, 7.5f, 8f);
    }

    /// <summary>Red player 1 runs from the left to the landed ball with the block held: it swallows it.</summary>
    private static void swallowBall()
    {
        run("wait 1", "stick 1 1 0", "wait 0.8", "padhold 1 LB", "wait 0.6", "padrelease 1 LB", "stick 1 0 0", "wait 0.3");
        Assert.EndsWith("(holds the ball)", line("player 1 "));
    }

    // -------------------------------------------------------------------------------------------
    // King of the Hill

    [Fact]
    public void KingOfTheHillPicksAHillThatItsLoneHolderCapturesAndScoresUntilItMoves()
    {
        kingOfTheHill(NO_POINTS_LIMIT);
        Assert.Contains("gamemode timer 0:03\n", run("show"));
        waitForHill();
        int side = hillSide();
        int holder = side < 0 ? 1 : 2, other = 3 - holder;
        Assert.EndsWith("FlagNeutral", line("flag at"));

        Assert.Contains("sound event:/Sound/Gamemodes/KingOfTheHill/FlagCaptured\n", run("wait 3.1"));
        Assert.EndsWith("taken 1.00 FlagPlayer" + holder, line("flag at"));
        run("wait 5");
        Assert.InRange(points(holder), 4, 6);
        Assert.Equal(0, points(other));

        // at 10 points the hill closes; the next one opens on the other island after 5 s
        waitFor(() => points(holder) == 10);
        run("wait 0.1");
        Assert.Null(line("flag at"));
        Assert.StartsWith("gamemode timer 0:0", line("gamemode timer"));
        run("wait 5");
        Assert.Equal(-side, hillSide());
        run("wait 3.1");
        Assert.EndsWith("taken 1.00 FlagPlayer" + other, line("flag at"));
        Assert.Equal(10, points(holder));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ARivalFreezesTheCaptureWhileContestingAndDrainsAHeldHillAlone()
    {
        kingOfTheHill(NO_POINTS_LIMIT);
        waitForHill();
        int side = hillSide();
        int holder = side < 0 ? 1 : 2, rival = 3 - holder;
        run("wait 1.5");
        Assert.Contains("taken 0.5", line("flag at"));

        put(rival, side * 6);
        run("wait 1");
        Assert.Contains("taken 0.5", line("flag at"));

        put(rival, -side * 10);
        run("wait 1.6");
        Assert.EndsWith("taken 1.00 FlagPlayer" + holder, line("flag at"));

        // the rival alone: after 1 s the hill drains twice as fast as it was taken, to neutral
        put(holder, -side * 10);
        put(rival, side * 10);
        run("wait 0.9");
        Assert.EndsWith("taken 1.00 FlagPlayer" + holder, line("flag at"));
        run("wait 1.7");
        Assert.EndsWith("FlagNeutral", line("flag at"));
        Assert.Equal(0, points(rival));
        run("wait 4.2");
        Assert.EndsWith("taken 1.00 FlagPlayer" + rival, line("flag at"));
        Assert.Equal(1, points(rival));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ATeamsHillPaysTheLastMemberOffItOrSplitsAmongThoseOnIt()
    {
        LevelClass level = kingOfTheHill(new[] { "pad 1 DPAD_RIGHT" }.Concat(NO_POINTS_LIMIT).ToArray(), 3);
        Assert.Equal(new[] { Team.RED_TEAM, Team.RED_TEAM, Team.BLUE_TEAM }, level.activePlayers.Select(p => p.playerData.team));
        waitForHill();
        int side = hillSide();
        put(1, side * 10);
        put(2, -side * 10);
        put(3, -side * 6);
        run("wait 3.1");
        Assert.EndsWith("taken 1.00 FlagBlackTeam", line("flag at"));

        // player 1 steps off; its mate was never on the hill
        put(1, -side * 14);
        float red = level.getTeamScore(Team.RED_TEAM);
        run("wait 0.9");
        Assert.InRange(level.getTeamScore(Team.RED_TEAM) - red, 0.85f, 0.95f);
        Assert.Equal(0, points(2));

        put(1, side * 10);
        put(2, side * 6);
        red = level.getTeamScore(Team.RED_TEAM);
        int first = points(1);
        run("wait 4.2");
        Assert.InRange(level.getTeamScore(Team.RED_TEAM) - red, 4.1f, 4.3f);
        Assert.Equal((first + 2, 2), (points(1), points(2)));
        Assert.Equal(0, level.getTeamScore(Team.BLUE_TEAM));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    // -------------------------------------------------------------------------------------------
    // Nootball

    [Fact]
    public void NootballShotIntoTheOtherGoalScoresForTheShootersTeamAndTheBallComesBack()
    {
        nootball();
        assertBallOnTheSpawnPoint();
        swallowBall();
        Assert.Null(line("ball at"));

        run("rstick 1 1 0.3", "pad 1 RT");
        Assert.Contains("sound event:/Sound/Gamemodes/Nootball/Goal\n", waitFor(() => line("ball at") == null));
        Assert.Contains("team RED_TEAM score 1\nteam BLUE_TEAM score 0\n", run("show"));
        Assert.Equal(1, points(1));
        float goal = Time.time;
        Assert.Contains("sound event:/Sound/Gamemodes/Nootball/BallSpawn\n", waitFor(() => line("ball at") != null));
        Assert.InRange(Time.time - goal, 1.95f, 2.05f);
        assertBallOnTheSpawnPoint();
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AnOwnGoalOrABallNobodyShotScoresForTheOtherTeam()
    {
        nootball();
        swallowBall();
        run("rstick 1 -1 0.2", "pad 1 RT");
        Assert.Contains("sound event:/Sound/Gamemodes/Nootball/OwnGoal\n", waitFor(() => line("ball at") == null));
        Assert.Contains("team RED_TEAM score 0\nteam BLUE_TEAM score 1\n", run("show"));
        Assert.Equal(0, points(1));

        // the new ball, never shot, dropped into the blue goal
        waitFor(() => line("ball at") != null);
        UnityEngine.Object.FindObjectsOfType<FootBallPowerupClass>().FirstOrDefault().transform.position = new Vector3(19, 3, 0);
        Assert.Contains("sound event:/Sound/Gamemodes/Nootball/Goal\n", run("wait 0.1"));
        Assert.Contains("team RED_TEAM score 1\nteam BLUE_TEAM score 1\n", run("show"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AHitMakesTheBallCarrierBurpItUpAndBeStunned()
    {
        nootball();
        swallowBall();
        run("rstick 2 -1 0", "pad 2 RT", "wait 0.5");
        Assert.DoesNotContain("(holds the ball)", line("player 1 "));
        Assert.NotNull(line("ball at"));
        Assert.Same(LevelClass.Instance.players[0], UnityEngine.Object.FindObjectsOfType<FootBallPowerupClass>().FirstOrDefault().lastUser);

        // stunned for a second after the hit: the stick does not move it
        float x = LevelClass.Instance.players[0].transform.position.x;
        run("stick 1 1 0", "wait 0.3");
        Assert.InRange(LevelClass.Instance.players[0].transform.position.x - x, -0.1f, 0.1f);
        run("wait 1");
        Assert.True(LevelClass.Instance.players[0].transform.position.x - x > 1);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    // -------------------------------------------------------------------------------------------
    // game over and the score screen

    [Fact]
    public void GameOverShowsTheScoreScreenThenRematchStartsFromZeroAndMainMenuLeaves()
    {
        LevelClass level = kingOfTheHill(new string[0]);      // 10 points end it
        waitForHill();
        int side = hillSide(), holder = side < 0 ? 1 : 2, other = 3 - holder;

        // the other player comes over and shoots at the holder twice: one blocked, one a hit
        put(other, side * 6);
        run("rstick " + other + " " + side + " 0", "padhold " + holder + " LB", "pad " + other + " RT", "wait 0.5", "padrelease " + holder + " LB", "wait 1",
            "pad " + other + " RT", "wait 0.5");
        put(other, -side * 12);
        waitFor(() => level.Status == GameStatus.OVER);
        Assert.Contains("text GameText: \"GAME!\"\n", run("show"));
        run("wait 3");
        Assert.Equal(new[] { "column " + holder + " place 0 points 10 kills 0 hits 0 blocks 1 pickups 0", "column " + other + " place 1 points 0 kills 0 hits 1 blocks 0 pickups 0" },
            columns().OrderBy(c => c.Substring(7, 1) != "" + holder));

        Assert.Contains("sound event:/Sound/InterfaceSounds/InterfaceSelect\n", run("pad 1 A"));
        Assert.EndsWith(" ready", columns()[0]);
        Assert.Null(line("selected "));
        run("pad 2 A");
        Assert.Equal("selected Rematch", line("selected "));

        Assert.Contains("sound event:/Sound/InterfaceSounds/InterfaceStartGame\n", run("pad 1 A"));
        string show = run("show");
        Assert.Contains("player 1 at (-12.00, 2.00, 0.00) lives 5 points 0", show);
        Assert.Contains("player 2 at (12.00, 2.00, 0.00) lives 5 points 0", show);
        Assert.Contains("timer 3:00\n", show);
        Assert.Empty(columns());
        waitFor(() => level.Status == GameStatus.OVER);
        run("wait 3", "pad 1 A", "pad 2 A", "pad 2 DPAD_RIGHT");
        Assert.Equal("selected MainMenu", line("selected "));
        Assert.Contains("scene StartMenuScene\n", run("pad 2 A"));
        Assert.Equal("selected NewGame", line("selected "));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheScoreScreenPlacesTheTopScorerOrTheWinningTeamFirst()
    {
        // player 2 holds the hill wherever it comes up and wins by points
        kingOfTheHill(new string[0]);
        waitForHill();
        put(2, hillSide() * 10);
        put(1, -hillSide() * 10);
        waitFor(() => LevelClass.Instance.Status == GameStatus.OVER);
        run("wait 3");
        Assert.Equal(new[] { "column 1 place 1 points 0 kills 0 hits 0 blocks 0 pickups 0", "column 2 place 0 points 10 kills 0 hits 0 blocks 0 pickups 0" }, columns());

        // a Nootball game to one goal: the red team wins, the white (blue) one loses
        newGame();
        nootball("pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "padhold 1 DPAD_LEFT", "wait 1", "padrelease 1 DPAD_LEFT", "pad 1 DPAD_RIGHT");
        swallowBall();
        run("rstick 1 1 0.3", "pad 1 RT");
        waitFor(() => LevelClass.Instance.Status == GameStatus.OVER);
        Assert.DoesNotContain("BallSpawn", run("wait 3"));      // the goal that ended it brings no ball back
        Assert.Null(UnityEngine.Object.FindObjectsOfType<FootBallPowerupClass>().FirstOrDefault());
        string show = run("show");
        Assert.Contains("text BlackWinText: \"WINS\"\n", show);
        Assert.Contains("text WhiteLooseText: \"LOSES\"\n", show);
        Assert.Equal(new[] { "column 1 place 0 points 1 kills 0 hits 0 blocks 0 pickups 0", "column 2 place 1 points 0 kills 0 hits 0 blocks 0 pickups 0" }, columns());
        Assert.Equal(0, EngineHost.ErrorCount);
    }
}
