using System.Linq;
using Gameplay;
using Gameplay.Gamemodes;
using MyCollections;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Behaviours that only a scene or a prefab starts (issue 8), seen in a running match: a quick
/// start from the main menu with pad 1, or a team game from New Game.
/// </summary>
public class PlacedBehaviourTests : PlayerSession
{
    public PlacedBehaviourTests()
    {
        PlayerHost.Setup();
    }

    /// <summary>Quick Start (the second button) with pad 1: one player, past the countdown.</summary>
    private static PlayerClass quickStart()
    {
        run("connect 1", "pad 1 DPAD_DOWN", "pad 1 A", "wait 5");
        return LevelClass.Instance.activePlayers.Single();
    }

    [Fact]
    public void HudPanelFadesWhileThePlayerIsBehindIt()
    {
        PlayerClass player = quickStart();
        Image background = player.playerGUI.GetComponentInChildren<Image>();
        Assert.Equal(1f, background.color.a);
        // the player seen on screen just where its panel is
        Vector3 seen = Camera.main.WorldToViewportPoint(player.centerOfWeight);
        player.playerGUI.transform.position = new Vector3(seen.x * UnityEngine.Screen.width, seen.y * UnityEngine.Screen.height, 0);
        run("wait 0.1");
        Assert.InRange(background.color.a, 0.3f, 0.6f);

        // a second player far off leaves it faded
        run("pad 2 A", "wait 0.5");
        LevelClass.Instance.activePlayers.Last().transform.position = new Vector3(8, 2, 0);
        run("wait 2");
        seen = Camera.main.WorldToViewportPoint(player.centerOfWeight);
        player.playerGUI.transform.position = new Vector3(seen.x * UnityEngine.Screen.width, seen.y * UnityEngine.Screen.height, 0);
        run("wait 0.1");
        Assert.InRange(background.color.a, 0.3f, 0.6f);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void AKillMakesATootmoreHeadPullAFace()
    {
        PlayerClass player = quickStart();
        GameObject background = LevelClass.Instance.Environment;
        Assert.All(background.GetComponentsInChildren<TreeRandAnimator>(), t => Assert.NotNull(Fields.Get<Animator>(t, "TreeAni")));
        // the placed chance is 0.3; here every kill pulls a face
        Fields.Set(background.GetComponentInChildren<TootmoreBlendshapeController>(), "_onDeathTriggerChange", 1f);
        HeadBlendshapeController[] faces = background.GetComponentsInChildren<HeadBlendshapeController>();
        player.awardKill(null);
        // 0.25 s to blend in, 1.5 s held, 0.25 s to blend out
        run("wait 0.5");
        Assert.Single(faces, f => Fields.Get<float>(f, "_weight") == 1);
        run("wait 2");
        Assert.All(faces, f => Assert.Equal(0, Fields.Get<float>(f, "_weight")));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void APickupShowsItsPowerupOverThePlayer()
    {
        PlayerClass player = quickStart();
        BasePickupClass pickup = null;
        for (int i = 0; i < 40 && pickup == null; i++)
        {
            run("wait 0.5");
            pickup = UnityEngine.Object.FindObjectsOfType<BasePickupClass>().FirstOrDefault();
        }
        // the player reaches the balloon
        pickup.transform.position = player.centerOfWeight;
        run("wait 0.1");
        PopupAnimationControl popup = player.GetComponentInChildren<PopupAnimationControl>();
        PowerupAnimatorPair shown = Fields.Get<PowerupAnimatorPair[]>(popup, "_animators").Single(p => p.second.GetBool("InInventory"));
        Assert.Equal(player.getAbility<UsePickupAbility>(BaseAbilityClass.AbilityType.USE_PICKUP).heldPowerup.type, shown.first);
        Assert.All(shown.second.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ATeamPlayerWearsItsTeamGear()
    {
        // New Game: Deathmatch in teams on Plateau, joined by pads 1 (red) and 3 (the second
        // character, down to blue), through the controller layout
        newGame();
        run("pad 1 A", "pad 1 DPAD_RIGHT", "pad 1 A", "wait 0.1", "pad 1 A", "wait 0.1");
        run("pad 1 A", "pad 3 A", "wait 0.5", "pad 3 DPAD_LEFT", "pad 3 DPAD_DOWN", "pad 1 A", "pad 3 A", "wait 0.1", "pad 1 A", "pad 1 A", "wait 1");
        PlayerClass red = LevelClass.Instance.playersOfTeam(Team.RED_TEAM).Single();
        PlayerClass blue = LevelClass.Instance.playersOfTeam(Team.BLUE_TEAM).Single();
        Assert.True(Fields.Get<Renderer>(red, "_helmet").gameObject.activeInHierarchy);
        Assert.Equal("TeamBlack_4_Helmet", Fields.Get<Renderer>(red, "_helmet").sharedMaterial.name);
        Assert.Equal("TeamWhite_4_Helmet", Fields.Get<Renderer>(blue, "_helmet").sharedMaterial.name);
        Assert.All(Fields.Get<Renderer[]>(blue, "_shoulderPads"), r => Assert.Equal("TeamWhite_1_ShoulderPad", r.sharedMaterial.name));
        Assert.Equal(0, EngineHost.ErrorCount);
    }
}
