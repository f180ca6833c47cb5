using System;
using System.IO;
using System.Linq;
using Gameplay;
using Gameplay.Gamemodes;
using Gameplay.Gamemodes.KingOfTheHill;
using Gameplay.Gamemodes.Nootball;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class GamemodeTests : IDisposable
{
    private readonly string _oldDirectory = Directory.GetCurrentDirectory();
    private readonly string _directory = Directory.CreateTempSubdirectory().FullName;
    private readonly ITestOutputHelper _out;

    public GamemodeTests(ITestOutputHelper out_)
    {
        _out = out_;
        Directory.SetCurrentDirectory(_directory);
        string hills = Directory.CreateDirectory(Path.Combine("CustomLevels", "Hills")).FullName;
        File.WriteAllLines(Path.Combine(hills, "levelData.txt"), new[] { "NAME: Hills", "CAMERA_OFFSET: 32", "ENVIRONMENT: Grassland", "ISLAND: BASE_ISLAND" }
            .Concat(Enumerable.Range(-8, 8).Select(x => "BLOCK: BASE_BLOCK(" + x + ".0, 0.0, 0.0)Grassland_Default_0;"))
            .Concat(new[] { "ISLAND: BASE_ISLAND" }).Concat(Enumerable.Range(1, 8).Select(x => "BLOCK: BASE_BLOCK(" + x + ".0, 0.0, 0.0)Grassland_Default_1;"))
            .Concat(new[] { "ISLAND: BASE_ISLAND", "BLOCK: SPAWN_POINT(-6.0, 1.0, 0.0); NO_TEAM", "ISLAND: BASE_ISLAND", "BLOCK: SPAWN_POINT(6.0, 1.0, 0.0); NO_TEAM" }));
        File.WriteAllBytes(Path.Combine(hills, "levelScreenshot.png"), new Texture2D(4, 4).EncodeToPNG());
        PlayerHost.Setup();
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_oldDirectory);
        Directory.Delete(_directory, true);
    }

    private static string run(params string[] commands)
    {
        return string.Concat(commands.Select(PlayerHost.Execute));
    }

    private string state()
    {
        FootBallPowerupClass ball = UnityEngine.Object.FindObjectOfType<FootBallPowerupClass>();
        return Time.time + " ball " + (ball == null ? "-" : ball.transform.position + " user " + (ball.lastUser == null ? "-" : ball.lastUser.name))
            + " players " + string.Join(";", LevelClass.Instance.activePlayers.Select(p => p.transform.position + " " + p.statistics.Points + " " + p.getAbility<ShootAbility>(BaseAbilityClass.AbilityType.SHOOT).swallowedState))
            + " red " + LevelClass.Instance.getTeamScore(Team.RED_TEAM) + " blue " + LevelClass.Instance.getTeamScore(Team.BLUE_TEAM);
    }

    [Fact]
    public void ExploreNoot()
    {
        run("pad 1 A", "wait 0.2", "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 A", "pad 1 A", "wait 0.1", "pad 1 A", "wait 0.1",
            "pad 1 A", "pad 2 A", "wait 0.5", "pad 2 DPAD_DOWN", "pad 1 A", "pad 2 A", "wait 0.1", "pad 1 A", "pad 1 A", "wait 4.5");
        _out.WriteLine(state());
        string[] cmds = { "wait 1", "stick 1 1 0", "wait 0.5", "wait 0.3", "padhold 1 LB", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "padrelease 1 LB", "stick 1 0 0", "wait 0.3", "rstick 1 1 0.3", "pad 1 RT", "wait 0.1", "wait 0.2", "wait 0.2", "wait 0.5", "wait 1", "wait 1", "wait 1" };
        foreach (string c in cmds)
        {
            string o = run(c);
            _out.WriteLine(c + ": " + o.Replace("\n", " | ") + state());
        }
        _out.WriteLine("errors " + EngineHost.ErrorCount);
    }

    [Fact]
    public void ExploreScore()
    {
        run("pad 1 A", "wait 0.2", "pad 1 DPAD_DOWN", "pad 1 A", "pad 1 A", "wait 0.1", "pad 1 LSTICK_RIGHT", "pad 1 A", "wait 0.1",
            "pad 1 A", "pad 2 A", "wait 0.5", "pad 1 A", "pad 2 A", "wait 0.1", "pad 1 A", "pad 1 A");
        string[] cmds = { "wait 26", "show", "pad 1 A", "show", "pad 1 B", "show", "pad 1 A", "pad 2 A", "show", "pad 1 DPAD_RIGHT", "show", "pad 1 DPAD_LEFT", "show", "pad 2 A", "show", "wait 4.5", "show", "wait 2", "show" };
        foreach (string c in cmds)
        {
            string o = run(c);
            _out.WriteLine(Time.time + " " + c + ": " + o);
        }
        _out.WriteLine("errors " + EngineHost.ErrorCount);
    }

    [Fact]
    public void ExploreKoth()
    {
        run("pad 1 A", "wait 0.2", "pad 1 DPAD_DOWN", "pad 1 A", "pad 1 A", "wait 0.1", "pad 1 LSTICK_RIGHT", "pad 1 A", "wait 0.1",
            "pad 1 A", "pad 2 A", "wait 0.5", "pad 1 A", "pad 2 A", "wait 0.1", "pad 1 A", "pad 1 A");
        KingoftheHillGamemode mode = (KingoftheHillGamemode)LevelClass.Instance.GameMode;
        _out.WriteLine(LevelClass.Instance.name);
        for (int i = 0; i < 40; i++)
        {
            if (i == 9) { run("stick 2 -1 0", "wait 0.9", "pad 2 A"); }
            if (i == 12) run("stick 2 0 0");
            if (i == 22) run("stick 1 1 0");
            if (i == 28) run("stick 1 0 0");
            string s = run("wait 1");
            BaseIslandClass hill = Fields.Get<BaseIslandClass>(mode, "_currentHill");
            var teams = Fields.Get<System.Collections.Generic.List<TeamData>>(mode, "_teams");
            _out.WriteLine(Time.time + " " + s.Replace("\n", " | ") + " hill " + (hill == null ? "-" : string.Join(",", hill.blocks.Select(b => b.indexInLevel.ToString())))
                + " teams " + string.Join(";", teams.Select(t => t.CaptureProgress + "/" + t.HasCaptured + "/" + t.IsOnIsland))
                + " players " + string.Join(";", LevelClass.Instance.activePlayers.Select(p => p.transform.position + " " + p.statistics.Points + " " + (hill != null && mode.IsPlayerOnHill(p)))));
        }
        _out.WriteLine("errors " + EngineHost.ErrorCount);
    }
}
