/*
 * Plays matches through typed commands and checks what the game reports back, both as its live
 * objects and as the text each `run` call returns, in which tests look for sound, music, dialog
 * and timer lines. Each test builds its setup in the constructor, then usually calls `quickStart`
 * before touching `level`, `player` or `ability`, because `LevelClass.Instance` is null until a
 * match has loaded. `until` is the one way tests wait on a condition, and it also gathers the
 * output heard while waiting. Where no typed command reaches a rule, tests call the game's methods
 * directly or set fields. Every test ends by asserting that the engine logged no errors.
 */
using System;
using System.IO;
using System.Linq;
using Gameplay;
using Gameplay.Gamemodes;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Ability = BaseAbilityClass.AbilityType;

/// <summary>
/// Matches (issue 5) as typed commands play them: a quick start from the main menu (a deathmatch
/// on Plateau with the menu's fixed settings: 5 lives, 3 minutes, 10 points) with players who
/// hot-join, and the rules the jobs rest on, driven through the game's own methods where a typed
/// command cannot reach. Each test starts the player's own setup in a fresh working directory.
/// </summary>
public class MatchTests : PlayerSession
{
    /// <summary>
    /// The output line that a jump's sound produces. Tests tell whether a jump happened by whether
    /// this text appears, so a frozen or taunting player is checked by its absence.
    /// </summary>
    private const string JUMP = "sound event:/Sound/PlayerSounds/PlayerJump";

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from its own fresh setup.
    /// </summary>
    public MatchTests()
    {
        PlayerHost.Setup();
    }

    /// <summary>Runs the game in short waits until the condition holds; fails if it does not in time.</summary>
    private static string until(Func<bool> condition, float seconds = 10)
    {
        // Checks the condition before each 0.05 s step, so with the default 10 s it waits about
        // 200 steps at most, and it returns "" at once if the condition already holds. The
        // returned text joins every wait's output, so callers can search it for sounds heard while
        // waiting. The last assert makes a timeout fail the test instead of returning quietly.
        string output = "";
        for (float t = 0; t < seconds && !condition(); t += 0.05f)
        {
            output += run("wait 0.05");
        }
        Assert.True(condition());
        return output;
    }

    /// <summary>
    /// Null until a match has loaded, which is why `quickStart` checks for null before reading
    /// `Status`.
    /// </summary>
    private static LevelClass level { get { return LevelClass.Instance; } }

    /// <summary>The player in slot n (1-4); a dead one's replacement while it waits.</summary>
    private static PlayerClass player(int n)
    {
        // Slot n is index n - 1. The object in a slot can be replaced after a death, so tests call
        // this again rather than keep an old reference.
        return level.players[n - 1];
    }

    /// <summary>Quick Start with pad 1, past the countdown; pad 2 joins if asked.</summary>
    private static PlayerClass quickStart(bool secondPlayer = false)
    {
        // DPAD_DOWN then A picks the main menu's second entry. The wait covers loading and the
        // countdown. The joiner's A comes only once the match runs, and the 0.2 s lets it spawn.
        // Player 1 is returned because pad 1 pressed Quick Start.
        run("pad 1 DPAD_DOWN", "pad 1 A");
        until(() => level != null && level.Status == GameStatus.RUNNING);
        if (secondPlayer)
        {
            run("pad 2 A", "wait 0.2");
        }
        return player(1);
    }

    private static T ability<T>(PlayerClass p, Ability type) where T : BaseAbilityClass
    {
        return p.getAbility<T>(type);
    }

    // ------------------------------------------------------------------------------------------
    // the jobs

    [Fact]
    public void QuickStartPlaysADeathmatchLevelForThePresserAfterACountdownWithInputFrozen()
    {
        // Pad 2 presses Quick Start here, so the one active player must be on controller 2. The 1
        // s wait falls inside the countdown, where Countdown3 is heard.
        string counting = run("pad 2 DPAD_DOWN", "pad 2 A", "wait 1");
        Assert.Contains("sound event:/Sound/InterfaceSounds/Countdown3\n", counting);
        Assert.Equal(GamemodeType.DEATHMATCH, level.gameData.gameModeType);
        Assert.Contains(GamemodeType.DEATHMATCH, level.SupportedGamemodes);
        PlayerClass p = Assert.Single(level.activePlayers);
        Assert.Equal(2, p.InputInstance.controllerIndex);

        // frozen: the stick and a jump do nothing, the clock stands
        float x = p.transform.position.x;
        // The stick is pushed right and never released, so once the freeze lifts the same held
        // input moves the player, which the check that x has grown by more than 1 relies on.
        string frozen = run("stick 2 1 0", "pad 2 A", "wait 1");
        Assert.DoesNotContain(JUMP, frozen);
        Assert.Equal(x, p.transform.position.x);
        Assert.Equal(GameStatus.STARTING, level.Status);
        Assert.Equal("timer 3:00", line("timer"));

        // The three stretches of output are joined, and each sound's first index must be found
        // (not -1) and ascending, so the countdown steps, then music and ambience, come in that
        // order.
        string go = counting + frozen + until(() => level.Status == GameStatus.RUNNING);
        string[] heard = { "Countdown2", "Countdown1", "CountdownGo", level.EnvironmentData.MusicEventPath, level.EnvironmentData.AmbienceEventPath };
        int[] order = heard.Select(h => go.IndexOf(h)).ToArray();
        Assert.DoesNotContain(-1, order);
        Assert.Equal(order.OrderBy(i => i), order);
        Assert.Contains("music " + level.EnvironmentData.MusicEventPath + "\n", go);
        run("wait 2");
        Assert.True(p.transform.position.x > x + 1);
        Assert.NotEqual("timer 3:00", line("timer"));
        // the camera closes in on the lone player, and draws back for one who joins far off
        float near = Camera.main.transform.position.z;
        run("pad 1 A", "wait 0.2");
        // The joiner is placed at (-8, 2), far from the first player. A lower camera z after 2 s
        // means the camera has drawn back to frame both.
        level.activePlayers.First(o => o != p).transform.position = new Vector3(-8, 2, 0);
        run("wait 2");
        Assert.True(Camera.main.transform.position.z < near - 1);
        // the level is taken: the pool, which lives on into the menu and the editor, is unfiltered
        Assert.False(LevelPoolClass.Instance.UseFilter);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void QuickStartPressedAgainWhileTheLevelsLoadStartsOneMatch()
    {
        // Twelve renamed copies of Plateau give the pool more levels to load, so the second A
        // lands while `levelsReady` is still false. The single `LevelClass` found afterwards shows
        // that the extra press did not start a second match.
        string[] plateau = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "Levels", "Plateau.txt"));
        for (int i = 0; i < 12; i++)
        {
            customLevel("Copy" + i, plateau.Select(l => l.Replace("Plateau", "Copy" + i)));
        }
        // A new setup is needed so that the pool reads the level files just written.
        PlayerHost.Setup();
        run("pad 1 DPAD_DOWN", "pad 1 A", "pad 1 A");
        Assert.False(LevelPoolClass.Instance.levelsReady);
        until(() => level != null && level.Status == GameStatus.RUNNING);
        Assert.Single(Object.FindObjectsOfType<LevelClass>());
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AHotJoinerAndThePlayerRunJumpTwiceAndGrabALedge()
    {
        PlayerClass p1 = quickStart(true);
        PlayerClass p2 = player(2);
        Assert.Equal(2, p2.InputInstance.controllerIndex);
        // 5 is the quick start's fixed number of lives, which a hot-joiner gets too.
        Assert.Equal(5u, p2.playerGUI.livesLeft());
        float x2 = p2.transform.position.x;
        run("stick 2 1 0", "wait 0.5", "stick 2 0 0");
        Assert.True(p2.transform.position.x > x2 + 2);

        // to the right end of the springy island, out from under it
        run("stick 1 1 0");
        until(() => p1.transform.position.x > -3.8f);
        run("stick 1 0 0", "wait 0.3");
        Rigidbody body = p1.GetComponent<Rigidbody>();
        // First jump, then 0.3 s later a second jump must raise the vertical speed by more than 2.
        // A third press 0.3 s after that plays no jump sound, so only two jumps are allowed before
        // landing.
        Assert.Contains(JUMP, run("pad 1 A", "wait 0.3"));
        float falling = body.velocity.y;
        Assert.Contains(JUMP, run("pad 1 A"));
        Assert.True(body.velocity.y > falling + 2);
        Assert.DoesNotContain(JUMP, run("wait 0.3", "pad 1 A"));
        until(() => !p1.IsInAir());

        // jump beside the island and press against it on the way down: the top is grabbed
        run("pad 1 A");
        // Waiting until upward speed drops below 1.5 puts the push against the island near the top
        // of the jump. The grab must follow within 1 s.
        until(() => body.velocity.y < 1.5f);
        run("stick 1 -1 0");
        until(() => p1.InLedgeGrab, 1);
        // the island gives a little under the push and springs back, the player hanging on
        run("wait 1");
        Assert.True(p1.InLedgeGrab);
        Assert.Contains(JUMP, run("pad 1 A"));
        Assert.False(p1.InLedgeGrab);
        Assert.True(body.velocity.y > 5);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ABlockedShotIsSpatBackChargedAndKnocksTheShooterOutToDieAndRespawn()
    {
        PlayerClass p1 = quickStart(true);
        PlayerClass p2 = player(2);
        // the hot-joiner's spawn is a random one: the two face each other from the left spawns
        p1.transform.position = new Vector3(-12, 2, 0);
        p2.transform.position = new Vector3(-4, 2, 0);
        // Player 2 aims left toward player 1, eight units away, and holds LT, which activates
        // suck.
        run("wait 0.5", "rstick 2 -1 0", "padhold 2 LT", "wait 0.1");
        Assert.True(ability<SuckAbility>(p2, Ability.SUCK).IsActive);
        float x2 = p2.transform.position.x;
        float energy2 = p2.currentEnergy;
        run("rstick 1 1 0", "pad 1 RT", "wait 0.5");
        // Compared to one decimal place: the blocked shot does not push player 2, and swallowing
        // it raises player 2's energy.
        Assert.Equal(x2, p2.transform.position.x, 1);
        Assert.True(p2.currentEnergy > energy2);
        Assert.Equal(ShootAbility.SwallowedState.SWALLOWED_AIRBLAST, ability<ShootAbility>(p2, Ability.SHOOT).swallowedState);

        // Releasing LT and pressing RT spits the swallowed shot. Exactly one airburst must exist,
        // and it must be on the Unstoppable layer.
        run("padrelease 2 LT", "pad 2 RT");
        AirburstClass spat = Assert.Single(Object.FindObjectsOfType<AirburstClass>());
        Assert.Equal(LayerMask.NameToLayer("Unstoppable"), spat.gameObject.layer);

        // far out past the level's left end: the kill border takes a life, the respawn time gives it back
        until(() => !player(1).isAlive(), 5);
        float died = Time.time;
        // Unity's overloaded equality reports a destroyed object as null, so this shows the old
        // player object is gone. `player(1)` now gives the waiting replacement, with one life
        // fewer.
        Assert.True(p1 == null);
        Assert.Equal(4u, player(1).playerGUI.livesLeft());
        until(() => player(1).isAlive(), 5);
        // The respawn must come no sooner than `respawnTime` and at most 0.5 s later, at a
        // position within 0.1 of one of the level's spawns.
        Assert.InRange(Time.time - died, GlobalVariables.instance.respawnTime, GlobalVariables.instance.respawnTime + 0.5f);
        Assert.Contains(level.getAllSpawns(), s => Vector3.Distance(s.transform.position, player(1).transform.position) < 0.1f);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void APlayerTauntsBothWaysAndTakesAndUsesAPickup()
    {
        PlayerClass p = quickStart();
        // a taunt holds the player still and locks the other taunt
        TauntAbility taunt1 = ability<TauntAbility>(p, Ability.TAUNT1), taunt2 = ability<TauntAbility>(p, Ability.TAUNT2);
        run("pad 1 DPAD_UP");
        Assert.True(taunt1.IsActive);
        Assert.Equal(1f, Mathf.Abs(p.animator.GetFloat("Facing")));
        float x = p.transform.position.x;
        // While the taunt runs, the stick, a jump and the other taunt all fail to take effect, and
        // x stays the same to one decimal place.
        Assert.DoesNotContain(JUMP, run("stick 1 1 0", "pad 1 A", "pad 1 DPAD_DOWN", "wait 0.5", "stick 1 0 0"));
        Assert.Equal(x, p.transform.position.x, 1);
        Assert.False(taunt2.IsActive);
        // By now 2 s have passed since the first taunt: it has ended, and the second taunt can
        // start.
        run("wait 1.5", "pad 1 DPAD_DOWN");
        Assert.False(taunt1.IsActive);
        Assert.True(taunt2.IsActive);

        // the floor's pickup spawn point is at x 0
        run("wait 2", "stick 1 1 0");
        until(() => p.transform.position.x > -0.5f);
        run("stick 1 0 0");
        UsePickupAbility use = ability<UsePickupAbility>(p, Ability.USE_PICKUP);
        // Up to 25 s is allowed for a pickup to appear at the spawn point and be taken. The pickup
        // sound is looked for in the output gathered while waiting.
        Assert.Contains("sound event:/Sound/Pickups/PickupTaken\n", until(() => use.heldPowerup != null, 25));
        BasePowerupClass.PowerupType held = use.heldPowerup.type;
        run("pad 1 X");
        Assert.Null(use.heldPowerup);
        Assert.Equal(1, p.statistics.pickupsUsed());
        // The used powerup must be the level's only loose object and have the type that was held.
        BasePowerupClass used = Assert.Single(level.looseObjects).GetComponent<BasePowerupClass>();
        Assert.Equal(held, used.type);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    /// <summary>
    /// Player 1 at the floor's left spawn, player 2 three units to its right, both past their
    /// spawn immortality; player 2 holds the powerup of that pickup and uses it.
    /// </summary>
    private static void useBeside(PlayerClass p1, PlayerClass p2, BasePowerupClass.PowerupType type)
    {
        // Waiting out the spawn immortality makes the hit count. `Single` needs exactly one pickup
        // prefab storing this type. `setPowerup` hands player 2 the powerup without a pickup
        // spawning, and pad 2's X uses it.
        p1.transform.position = new Vector3(-12, 2, 0);
        p2.transform.position = new Vector3(-9, 2, 0);
        run("wait " + GlobalVariables.instance.respawnImmortalityTime);
        BasePickupClass pickup = GlobalVariables.instance.pickupPrefabs.Single(x => x.StoredPowerup.type == type);
        ability<UsePickupAbility>(p2, Ability.USE_PICKUP).setPowerup(pickup.StoredPowerup);
        run("pad 2 X");
    }

    [Fact]
    public void AUsedBombBlowsANearbyEnemyAwayWhenItsFuseEndsAndItsKnockOutCreditsTheUser()
    {
        PlayerClass p1 = quickStart(true), p2 = player(2);
        useBeside(p1, p2, BasePowerupClass.PowerupType.BOMB);
        float x = p1.transform.position.x;
        // With a fuse of T, player 1 is checked at T - 0.2 s (unmoved, bomb present) and at T +
        // 0.2 s (more than one unit further left, bomb gone).
        run("wait " + (GlobalVariables.instance.bombPowerupFuseTime - 0.2f));
        Assert.Equal(x, p1.transform.position.x, 1);
        Assert.NotNull(Object.FindObjectsOfType<BombPowerupClass>().FirstOrDefault());
        run("wait 0.4");
        Assert.True(p1.transform.position.x < x - 1);
        Assert.Null(Object.FindObjectsOfType<BombPowerupClass>().FirstOrDefault());
        // knocked out while the hit still counts: the user has the kill
        level.killPlayer(p1);
        Assert.Equal(1, p2.statistics.getKillCount());
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AnAnchorsLandingPushesAPlayerInsideItsRadiusAndNotOneOutside()
    {
        PlayerClass p1 = quickStart(true), p2 = player(2);
        // A third pad hot-joins the same way player 2 did, and the wait lets it spawn.
        run("pad 3 A", "wait 0.2");
        PlayerClass p3 = player(3);
        p3.transform.position = new Vector3(-3, 2, 0);      // six units from the anchor
        useBeside(p1, p2, BasePowerupClass.PowerupType.ANCHOR);
        float x1 = p1.transform.position.x, x3 = p3.transform.position.x;
        run("wait 0.5");
        Assert.True(p1.transform.position.x < x1 - 0.1f);
        // Exact equality: a player outside the radius is not moved at all.
        Assert.Equal(x3, p3.transform.position.x);
        run("wait " + GlobalVariables.instance.anchorDuration);
        Assert.Null(Object.FindObjectsOfType<AnchorPowerupClass>().FirstOrDefault());
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ShootyBlocksFireAtPlayersInRangeOrOnTheirTimerAndASpringyIslandSpringsBack()
    {
        PlayerClass p = quickStart();
        // `Single` holds only if the quick start level has exactly one shooty block and one
        // springy island.
        ShootyBlockClass shooty = level.getLevelBlocks().OfType<ShootyBlockClass>().Single();
        SpringyIslandClass springy = level.Islands.OfType<SpringyIslandClass>().Single();
        float home = springy.transform.position.y;

        // the block watches its trigger range ahead (left of it) for players
        const string SHOT = "sound event:/Sound/Environment/ShootyBlockShot";
        Assert.Equal(ShootyBlockClass.ActivationType.Movement, shooty.triggerType);
        // No shot is heard while walking right until the player is within twice the trigger range
        // to the left of the block. Then an airburst must appear within 4 s, with the shot sound.
        Assert.DoesNotContain(SHOT, run("stick 1 1 0") + until(() => p.transform.position.x > shooty.transform.position.x - shooty.TriggerRange * 2));
        Assert.Contains(SHOT, until(() => Object.FindObjectsOfType<EnvironmentAirburstClass>().FirstOrDefault() != null, 4));
        // on its timer it fires with nobody in range
        run("stick 1 -1 0", "wait 1", "stick 1 0 0");
        shooty.triggerType = ShootyBlockClass.ActivationType.Timed;
        // Splitting on the sound and taking one from the piece count gives the number of shots.
        // For example, a cooldown of 3 means a 5.9 s wait, in which exactly two shots must fire.
        Assert.Equal(2, run("wait " + (shooty.Cooldown * 2 - 0.1f)).Split(SHOT).Length - 1);

        // up onto the springy island from its right end: it bears the player at a steady height,
        // and is back at rest once the player is off
        run("stick 1 -1 0");
        until(() => p.transform.position.x < -3.8f);
        // Two jumps with the stick held left carry the player from the island's right end up onto
        // it.
        run("stick 1 0 0", "wait 0.3", "pad 1 A", "wait 0.3", "pad 1 A", "stick 1 -1 0");
        until(() => p.transform.position.x < -6.5f);
        run("stick 1 0 0");
        until(() => !p.IsInAir());
        float standing = p.transform.position.y;
        run("wait 10");
        // Over 10 s on the island, the player's height stays within one unit of where it first
        // stood.
        Assert.InRange(p.transform.position.y, standing - 1, standing + 1);
        run("stick 1 1 0", "pad 1 A", "wait 3");
        Assert.Equal(home, springy.transform.position.y, 1);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AMovingIslandTravelsToItsWaypointAndBackWhilePickupsComeAndGo()
    {
        quickStart();
        MovingIslandClass moving = level.Islands.OfType<MovingIslandClass>().Single();
        float farthest = 0;
        BasePickupClass pickup = null;
        float spawned = 0, lifeTime = 0;
        string heard = "";
        // Runs up to 30 s in 0.1 s steps until the island has reached x below -7.9 and come back
        // above -0.1. `farthest` keeps the smallest x seen. Only the first pickup is timed: its
        // spawn time is taken when it first exists, and its lifetime when the destroyed object
        // compares equal to null.
        for (float t = 0; t < 30 && !(farthest < -7.9f && moving.transform.position.x > -0.1f); t += 0.1f)
        {
            heard += run("wait 0.1");
            farthest = Mathf.Min(farthest, moving.transform.position.x);
            if (spawned == 0 && (pickup = Object.FindObjectsOfType<BasePickupClass>().FirstOrDefault()) != null)
            {
                spawned = Time.time;
                Assert.Single(level.getPickupSpawnPoints(), s => s.IsOccupied && s.transform.position == pickup.transform.position);
            }
            else if (spawned > 0 && lifeTime == 0 && pickup == null)
            {
                lifeTime = Time.time - spawned;
            }
        }
        Assert.True(farthest < -7.9f && moving.transform.position.x > -0.1f);
        Assert.InRange(lifeTime, level.pickupLifeTime - 0.1f, level.pickupLifeTime + 0.1f);
        Assert.Contains("sound event:/Sound/Pickups/PickupSpawn\n", heard);
        Assert.Contains("sound event:/Sound/Pickups/PickupDisappear\n", heard);

        // a player who lands on it rides along to the next waypoint
        PlayerClass p = player(1);
        // The player is dropped 8 units right of and 9 above the island's position. After the
        // island has moved more than 2 units, the player's move must match it to zero decimal
        // places.
        p.transform.position = moving.transform.position + new Vector3(8, 9, 0);
        until(() => !p.IsInAir());
        float x = p.transform.position.x, islandX = moving.transform.position.x;
        until(() => moving.transform.position.x < islandX - 2);
        Assert.Equal(moving.transform.position.x - islandX, p.transform.position.x - x, 0);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void StartPausesAndFreezesTheMatchAndCancelResumeAndControlsWork()
    {
        PlayerClass p = quickStart();
        // START pauses: the pause snapshot plays, time scale goes to 0, and the menu has no
        // RespawnBall entry outside Nootball.
        Assert.Contains("music snapshot:/Pause\n", run("pad 1 START"));
        string show = run("show");
        Assert.Contains("selected Resume\n", show);
        Assert.Contains("text Exit: \"Exit\"\n", show);
        Assert.DoesNotContain("RespawnBall", show);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(GameStatus.PAUSED, level.Status);
        float time = Time.time;
        Vector3 at = p.transform.position;
        run("stick 1 1 0", "wait 1", "stick 1 0 0");
        // With time scale 0, a 1 s wait leaves `Time.time` and the player's position unchanged.
        Assert.Equal(time, Time.time);
        Assert.Equal(at, p.transform.position);

        run("pad 1 B");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameStatus.RUNNING, level.Status);
        Assert.DoesNotContain("Resume", run("show"));

        // the controls are shown until CONFIRM or CANCEL, still paused
        run("pad 1 START", "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 A");
        Assert.Contains("text ControlLayoutText", run("show"));
        run("pad 1 B");
        Assert.DoesNotContain("ControlLayoutText", run("show"));
        Assert.Equal(0, Time.timeScale);
        run("pad 1 DPAD_UP", "pad 1 DPAD_UP", "pad 1 A");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(GameStatus.RUNNING, level.Status);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void RestartAsksFirstThenStartsOverWithFreshScoresAndExitEndsOnTheScoreScreen()
    {
        quickStart(true);
        // One awarded kill gives player 1 a point, and the cancelled restart dialog leaves that
        // point in place.
        player(1).awardKill(player(2));
        level.killPlayer(player(2));
        run("wait 3", "pad 1 START", "pad 1 DPAD_DOWN", "pad 1 A");
        Assert.Contains("dialog RestartDialog: \"Are you sure you want to restart?\"", run("show"));
        run("pad 1 B");
        Assert.DoesNotContain("dialog", run("show"));
        Assert.Equal(1, player(1).statistics.Points);

        // The first A opens the restart dialog and the second confirms it. The countdown begins
        // again, every player's points go to 0, and lives go back to 5.
        string restart = run("pad 1 A", "pad 1 A");
        Assert.Contains("sound event:/Sound/InterfaceSounds/Countdown3\n", restart);
        Assert.Equal(GameStatus.STARTING, level.Status);
        Assert.Equal(1, Time.timeScale);
        Assert.All(level.activePlayers, x => Assert.Equal(0, x.statistics.Points));
        Assert.All(level.activePlayers, x => Assert.Equal(5u, x.playerGUI.livesLeft()));
        until(() => level.Status == GameStatus.RUNNING);

        // One step up from Resume selects Exit. Exiting plays the game-over sound and sets the
        // status to OVER, and the post-game menu must appear within 5 s.
        Assert.Contains("sound event:/Sound/InterfaceSounds/Gameover\n", run("pad 1 START", "pad 1 DPAD_UP", "pad 1 A"));
        Assert.Equal(GameStatus.OVER, level.Status);
        until(() => Object.FindObjectsOfType<PostGameMenuClass>().FirstOrDefault() != null, 5);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void RespawnBallIsOfferedInNootballAndBringsANewBall()
    {
        // Setting the main menu's gamemode field makes the quick start play Nootball. RespawnBall
        // is then two steps up from Resume.
        Fields.Set(Object.FindObjectsOfType<MainMenuClass>().FirstOrDefault(), "_gamemode", GamemodeType.NOOTBALL);
        quickStart();
        FootBallPowerupClass ball = Object.FindObjectsOfType<FootBallPowerupClass>().FirstOrDefault();
        Assert.NotNull(ball);
        run("pad 1 START", "pad 1 DPAD_UP", "pad 1 DPAD_UP");
        Assert.Contains("selected RespawnBall\n", run("show"));
        run("pad 1 A", "wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.True(ball == null);
        Assert.NotNull(Object.FindObjectsOfType<FootBallPowerupClass>().FirstOrDefault());
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AnUnpluggedPadPausesTheMatchUntilTheDialogIsConfirmed()
    {
        quickStart(true);
        // A disconnected pad opens a dialog and stops game time until pad 1 confirms it.
        run("disconnect 2");
        Assert.Contains("dialog DisconnectDialog: \"Controller 2 disconnected\"\n", run("show"));
        float time = Time.time;
        run("wait 1");
        Assert.Equal(time, Time.time);
        run("pad 1 A");
        Assert.DoesNotContain("dialog", run("show"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    // ------------------------------------------------------------------------------------------
    // the rules they rest on

    [Fact]
    public void ConfirmDropsADeadPlayerAtItsArrowAndThePlayerLeftStandingWinsByLives()
    {
        quickStart(true);
        // the level's kill, as its border check makes it
        level.killPlayer(player(1));
        // After the kill, the dead player steers a spawn arrow with the stick. A drops the player
        // at the arrow's x, the arrow is destroyed, and the player is alive 0.3 s later.
        SpawnArrowController arrow = Object.FindObjectsOfType<SpawnArrowController>().FirstOrDefault();
        float x = arrow.transform.position.x;
        run("stick 1 1 0", "wait 0.3", "stick 1 0 0");
        Assert.True(arrow.transform.position.x > x + 1);
        x = arrow.transform.position.x;
        run("pad 1 A");
        Assert.True(player(1).IsRespawning);
        Assert.Equal(x, player(1).transform.position.x, 1);
        run("wait 0.3");
        Assert.True(player(1).isAlive());
        Assert.True(arrow == null);

        // player 2 loses its five lives: out for good, and player 1 is left standing
        for (int i = 0; i < 5; i++)
        {
            // Each kill waits up to 3 s for player 2 to be back. Five kills use up the quick
            // start's five lives, which ends the match with player 1 last standing.
            until(() => player(2).isAlive(), 3);
            level.killPlayer(player(2));
        }
        Assert.False(player(2).canRespawn());
        Assert.True(player(2).statistics.getTimeOfDeath() <= Time.time);
        Assert.Equal(GameStatus.OVER, level.Status);
        Assert.Equal(1, level.gameStats.lastStandingPlayerIndex);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheScoreLimitEndsTheMatchAlsoWhenReachedAfterARespawn()
    {
        // Player 1 dies and respawns first, so the kills are credited to the respawned player.
        // With the 10-point limit, nine kills leave the match running and the tenth ends it.
        quickStart(true);
        level.killPlayer(player(1));
        run("wait 3");
        for (int i = 1; i < level.gameData.scoreLimit; i++)
        {
            player(1).awardKill(player(2));
        }
        Assert.Equal(GameStatus.RUNNING, level.Status);
        player(1).awardKill(player(2));
        Assert.Equal(GameStatus.OVER, level.Status);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheClockCountsDownTheSetMinutesAndEndsTheMatchAtZero()
    {
        quickStart();
        run("wait 1");
        // One second into a 3-minute clock the timer reads "2:5" followed by a digit, that is the
        // set minutes minus one.
        Assert.StartsWith("timer " + (level.gameData.startingTime - 1) + ":5", line("timer"));
        // the round clock, set short
        Fields.Get<TimerClass>(level, "_timer").setTime(2);
        run("wait 0.5");
        Assert.Equal(GameStatus.RUNNING, level.Status);
        Assert.Contains("sound event:/Sound/InterfaceSounds/Gameover\n", run("wait 1.5"));
        Assert.Equal(GameStatus.OVER, level.Status);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ShotsPayEnergyThatRefillsLateAndChargingSuperchargesForAShotThatPaysTheBar()
    {
        PlayerClass p = quickStart();
        CharacterStats stats = p.stats;
        string shoot = "sound " + stats.shootSoundPath;
        run("rstick 1 1 0");
        // Each shot is followed by its cooldown. Five shots bring energy to 0, and a sixth press
        // fires nothing.
        for (int i = 0; i < 5; i++)
        {
            Assert.Contains(shoot, run("pad 1 RT", "wait " + stats.shootCooldown));
        }
        Assert.Equal(0, p.currentEnergy, 3);
        // too little for a sixth; the bar refills from a second after the last shot
        Assert.DoesNotContain(shoot, run("pad 1 RT"));
        Assert.Equal(0, p.currentEnergy, 3);
        // The last cooldown wait already counts toward the refill delay, so this lands one second
        // after refilling starts. For example, a delay of 1 and a cooldown of 0.2 give a 1.8 s
        // wait, with energy then about one second's refill rate.
        run("wait " + (stats.energyBarRefillDelay + 1 - stats.shootCooldown));
        Assert.Equal(stats.energyBarRefillRate, p.currentEnergy, 1);

        // charging fills both bars and stops at the top, supercharged; no charging once there
        ChargeAbility charge = ability<ChargeAbility>(p, Ability.CHARGE);
        // Holding Y charges until supercharged (within 5 s). Energy is then at its maximum and
        // charging stops, and a fresh press does not restart it.
        run("padhold 1 Y");
        Assert.True(charge.IsActive);
        until(() => p.superCharged, 5);
        Assert.Equal(PlayerClass.MAX_ENERGY, p.currentEnergy);
        Assert.False(charge.IsActive);
        run("padrelease 1 Y", "pad 1 Y");
        Assert.False(charge.IsActive);
        // the top bar drifts down, the supercharge stays
        run("wait 2");
        // Over 2 s the energy drifts down into 1.5–1.95 while the supercharge is kept.
        Assert.InRange(p.currentEnergy, 1.5f, 1.95f);
        Assert.True(p.superCharged);

        float energy = p.currentEnergy;
        // The supercharged shot plays its own sound, spawns the supercharged airburst, costs
        // `chargedShotEnergyCost` from the current energy and ends the supercharge.
        Assert.Contains("sound event:/Sound/PlayerSounds/PlayerSuperCharge\n", run("pad 1 RT"));
        AirburstClass shot = Assert.Single(Object.FindObjectsOfType<AirburstClass>());
        Assert.Equal("SuperchargedAirburst(Clone)", shot.name);
        Assert.Equal(energy - stats.chargedShotEnergyCost, p.currentEnergy, 1);
        Assert.False(p.superCharged);
        Assert.Equal(0, EngineHost.ErrorCount);
    }
}
