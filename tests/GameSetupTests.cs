/*
 * Drives the New Game screens end to end with typed pad commands through run, then checks both the
 * text printed by show and the state of the GameSetupClass in the scene. The constructor writes a
 * custom level built from Plateau's level file and then starts a new game. Each test steps through
 * mode, settings, level, character select and controller layout in the order the menus demand.
 * Tests read fields by name through Fields.Get, and every test ends by asserting that EngineHost
 * logged no errors.
 */
using System;
using System.IO;
using System.Linq;
using Gameplay;
using Gameplay.Gamemodes;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// Game setup (New Game): mode and settings, level, characters, controller layout, then the match,
/// through the player's start and typed commands. Each test runs in a fresh working directory that
/// holds one custom level, "Duo": Plateau with two spawns.
/// </summary>
public class GameSetupTests : PlayerSession
{
    /// <summary>
    /// The exact and only output of a refused join press; JoiningStopsAtTheLevelsSpawnCount
    /// compares whole outputs with it, so any extra printed line breaks the match.
    /// </summary>
    private const string DENIED = "sound event:/Sound/InterfaceSounds/InterfaceDecline\n";

    public GameSetupTests()
    {
        // Drops each line containing SPAWN_POINT(2.0 or SPAWN_POINT(5.0, which leaves two spawns,
        // and replaces every occurrence of Plateau in the remaining lines, not just in the name
        // line.
        customLevel("Duo", File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "Levels", "Plateau.txt"))
            .Where(l => !l.Contains("SPAWN_POINT(2.0") && !l.Contains("SPAWN_POINT(5.0")).Select(l => l.Replace("Plateau", "Duo")));
        newGame();
    }

    /// <summary>
    /// Searched afresh on each access, so it gives null once no GameSetupClass exists, for example
    /// after returning to StartMenuScene, and member calls on it then throw.
    /// </summary>
    private static GameSetupClass setup
    {
        get { return UnityEngine.Object.FindObjectsOfType<GameSetupClass>().FirstOrDefault(); }
    }

    /// <summary>Deathmatch, the settings presses, on to the levels; the level `rights` steps on is picked.</summary>
    private static void toCharacterSelect(int rights, params string[] settings)
    {
        // The first A enters Deathmatch, the highlighted mode, so the settings presses act on
        // Deathmatch's settings screen.
        run("pad 1 A");
        run(settings);
        run("pad 1 A", "wait 0.1");
        // Each LSTICK_RIGHT steps one level along the list, so rights 0 picks Plateau and 1 picks
        // Duo. The final A and wait open character select.
        run(Enumerable.Repeat("pad 1 LSTICK_RIGHT", rights).ToArray());
        run("pad 1 A", "wait 0.1");
    }

    [Fact]
    public void ModesShowTheirPreviewAndSettingsSetLivesTimePointsAndTeams()
    {
        // One DPAD_DOWN from Deathmatch highlights King of the Hill.
        string show = run("pad 1 DPAD_DOWN", "show");
        Assert.Contains("selected KingOfTheHill\n", show);
        Assert.Contains("text GamemodeDescription: \"Capture the hill", show);

        // King of the Hill's settings: Team Play, Lives, Time, Points
        run("pad 1 A", "pad 1 DPAD_RIGHT", "pad 1 DPAD_DOWN", "pad 1 DPAD_RIGHT", "pad 1 DPAD_DOWN", "pad 1 DPAD_LEFT",
            "pad 1 DPAD_DOWN", "pad 1 DPAD_RIGHT");
        // The presses after A alternate between changing a row and moving down, so each setting
        // moves one step: Teams on, Lives 5 to 6, Time 3 to 2, Points 10 to 11.
        Assert.Contains("value Teams: \"Teams\"\nvalue Lives: 6\nvalue Time: 2\nvalue Points: 11\n", run("show"));
        Assert.Equal(GamemodeType.KING_OF_THE_HILL, setup.getSelectedGamemode());
        Assert.True(setup.getIsTeamGame());
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_RIGHT");
        Assert.False(setup.getIsTeamGame());

        // Nootball is always a team game: free-for-all is not offered
        run("pad 1 B", "pad 1 DPAD_DOWN", "pad 1 A", "pad 1 DPAD_RIGHT");
        // B returns to the modes, down reaches Nootball, and A enters its settings; a right on its
        // Teams row still reads Teams.
        Assert.Contains("value Teams: \"Teams\"\n", run("show"));
        Assert.True(setup.getIsTeamGame());

        // The first B leaves mode select without a scene change; only the second returns to
        // StartMenuScene.
        Assert.DoesNotContain("scene", run("pad 1 B"));
        Assert.Contains("scene StartMenuScene\n", run("pad 1 B"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void LevelSelectListsTheLevelsOfTheModeAndPicksOneOrARandomOne()
    {
        // Two As enter Deathmatch and confirm its settings, which reaches level select.
        run("pad 1 A", "pad 1 A", "wait 0.1");
        Assert.Equal(new[] { "text LevelInfo: \"Standard Level\"", "text LevelName: \"Plateau\"", "text LevelName: \"Duo\"" },
            run("show").Split('\n').Where(l => l.StartsWith("text ")));
        Assert.Contains("text LevelInfo: \"Custom Level\"\n", run("pad 1 X", "show"));

        Assert.Contains("text Deathmatch: \"Deathmatch\"\n", run("pad 1 B", "show"));
        // Up from Deathmatch reaches Nootball, whose level list holds only Pitch.
        run("pad 1 B", "pad 1 DPAD_UP", "pad 1 A", "pad 1 A", "wait 0.1");
        Assert.Equal(new[] { "text LevelInfo: \"Standard Level\"", "text LevelName: \"Pitch\"" },
            run("show").Split('\n').Where(l => l.StartsWith("text ")));
        run("pad 1 A");
        Assert.Equal("Pitch", setup.getSelectedLevel().name);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void PlayersJoinChooseAndReadyThenAGoesOn()
    {
        toCharacterSelect(0);
        // Pads 1 and 2 join slots 1 and 2, and the second of waiting lets the spawned characters
        // land, which the grounded animator flag confirms.
        run("pad 1 A", "pad 2 A", "wait 1");
        CharacterSelectSlotClass[] joined = setup.joinedPlayers;
        Assert.Equal(new[] { 1, 2 }, joined.Select(s => s.index));
        Assert.True(Fields.Get<PlayerClass>(joined[1], "_player").animator.GetBool("grounded"));   // landed on the stage

        run("pad 2 DPAD_LEFT", "pad 2 DPAD_DOWN");
        Assert.Equal((1, 1), (joined[1].data.characterIndex, joined[1].data.skinIndex));
        // B on a joined but unready slot removes that player.
        run("pad 2 B");
        Assert.Single(setup.joinedPlayers);

        // Pad 2 rejoins, and then one A per pad readies each player.
        run("pad 2 A", "pad 1 A", "pad 2 A");
        Assert.True(setup.allReady());
        Assert.Contains("text PressToContinue", run("show"));
        Assert.Contains("text Caption: \"Press A to start\"\n", run("pad 1 A", "show"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ControllerLayoutStepsBackAndStartsTheChosenMatch()
    {
        // Deathmatch in teams, 4 lives, 5 minutes, no points limit, on Plateau
        toCharacterSelect(0, "pad 1 DPAD_RIGHT", "pad 1 DPAD_DOWN", "pad 1 DPAD_LEFT", "pad 1 DPAD_DOWN", "pad 1 DPAD_RIGHT",
            "pad 1 DPAD_RIGHT", "pad 1 DPAD_DOWN", "padhold 1 DPAD_LEFT", "wait 1", "padrelease 1 DPAD_LEFT");
        // Pads 1 and 3 join, pad 3 changes character and skin, both ready, and pad 1's A opens the
        // controller layout. The held DPAD_LEFT in the settings ran the points limit down to 0.
        run("pad 1 A", "pad 3 A", "wait 0.5", "pad 3 DPAD_LEFT", "pad 3 DPAD_DOWN", "pad 1 A", "pad 3 A", "wait 0.1", "pad 1 A");

        ControllerLayoutSetupClass layout = Fields.Get<ControllerLayoutSetupClass>(setup, "_controllerLayoutMenu");
        // X then B backs out of the layout menu without starting the match.
        run("pad 3 X", "pad 3 B");
        Assert.False(layout.gameObject.activeSelf);
        Assert.DoesNotContain("InterfaceStartGame", run("pad 3 A"));      // on to the layout again, not through it
        Assert.Contains("sound event:/Sound/InterfaceSounds/InterfaceStartGame\n", run("pad 3 A"));

        GameData data = LevelClass.Instance.gameData;
        Assert.Equal(("Plateau", GamemodeType.DEATHMATCH, true, 4u, 5f, 0, 2),
            (data.levelPrefab.name, data.gameModeType, data.teamsEnabled, data.startingLives, data.startingTime, data.scoreLimit, data.playerCount));
        // playerIndex is one-based, hence the minus one; unused playerData entries are null and
        // are filtered out.
        Assert.Equal(new[] { (0, 0, 1, Team.RED_TEAM, 3), (1, 1, 3, Team.BLUE_TEAM, 4) },
            data.playerData.Where(p => p != null).Select(p => (p.characterIndex, p.playerIndex - 1, p.controllerIndex, p.team, p.skinIndex)));
        Assert.Null(GameObject.Find("EventSystem"));
        Assert.Null(GameObject.Find("Directional Light"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void JoiningStopsAtTheLevelsSpawnCount()
    {
        toCharacterSelect(1);       // Duo: two spawns
        Assert.Equal("Duo", setup.getSelectedLevel().name);
        // Two joins raise no decline; the third pad is refused because Duo has two spawns.
        Assert.DoesNotContain(DENIED, run("pad 1 A", "pad 2 A"));
        Assert.Equal(DENIED, run("pad 3 A"));
        Assert.Equal(2, setup.joinedPlayerCount);
        // Freeing pad 2's slot lets pad 3 join in its place.
        run("pad 2 B", "pad 3 A");
        Assert.Equal(new[] { 1, 3 }, setup.joinedPlayers.Select(s => s.inputInstance.controllerIndex));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void TeamsStartBalancedBySlotAndSwitchWithUpAndDown()
    {
        // One right on Deathmatch's first setting turns team play on.
        toCharacterSelect(0, "pad 1 DPAD_RIGHT");
        run("pad 1 A", "pad 2 A", "pad 3 A", "pad 4 A", "wait 0.5");
        Assert.Equal(new[] { Team.RED_TEAM, Team.RED_TEAM, Team.BLUE_TEAM, Team.BLUE_TEAM }, setup.joinedPlayers.Select(s => s.data.team));
        // DPAD_DOWN moves pad 1 to blue and DPAD_UP moves pad 4 to red.
        run("pad 1 DPAD_DOWN", "pad 4 DPAD_UP");
        Assert.Equal(new[] { Team.BLUE_TEAM, Team.RED_TEAM, Team.BLUE_TEAM, Team.RED_TEAM }, setup.joinedPlayers.Select(s => s.data.team));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void OnlyWhenAllAreReadyDoesAGoOn()
    {
        toCharacterSelect(0);
        // Pad 1's first A readies it. Its second A does not advance while pad 2 is unready, so
        // _menuIndex stays 2.
        run("pad 1 A", "pad 2 A", "wait 0.5", "pad 1 A", "pad 1 A");
        Assert.False(setup.allReady());
        Assert.Equal(2, Fields.Get<int>(setup, "_menuIndex"));

        run("pad 2 A");             // the A that readies the last one does not go on as well
        Assert.Equal(2, Fields.Get<int>(setup, "_menuIndex"));
        run("pad 2 B");             // unready
        Assert.False(setup.joinedPlayers[1].ready);
        run("pad 2 B");             // leave
        // Once pad 2 leaves, the one remaining ready player satisfies allReady, and the next A
        // advances _menuIndex to 3.
        Assert.True(setup.allReady());
        run("pad 1 A");
        Assert.Equal(3, Fields.Get<int>(setup, "_menuIndex"));

        run("pad 1 B", "pad 2 A", "wait 0.5");      // back; a re-joined slot's join press does not ready it
        Assert.False(setup.joinedPlayers[1].ready);
        Assert.Equal(0, EngineHost.ErrorCount);
    }
}
