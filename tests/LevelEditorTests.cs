using System;
using System.IO;
using System.Linq;
using Gameplay;
using Gameplay.Gamemodes;
using LevelEditor;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor (issue 7) through the player's start and typed commands: editing, block
/// settings, the editor menu with save and load, and custom levels after a new start. Each test
/// runs in a fresh working directory, so CustomLevels starts empty and does not leak.
/// </summary>
public class LevelEditorTests : PlayerSession
{
    public LevelEditorTests()
    {
        PlayerHost.Setup();
        // Level Editor is the main menu's third button
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 A", "wait 0.2");
    }

    private static LevelEditorClass editor
    {
        get { return UnityEngine.Object.FindObjectsOfType<LevelEditorClass>().FirstOrDefault(); }
    }

    private static LevelClass level
    {
        get { return Fields.Get<LevelClass>(editor, "_level"); }
    }

    private static BaseBlockClass at(float x, float y)
    {
        return level.blockWithKey(new Vector3(x, y, 0));
    }

    /// <summary>Taps the stick until the marker is on tile (x, y).</summary>
    private static void moveTo(int x, int y)
    {
        while (editor.currentTile.x != x) run(editor.currentTile.x < x ? "pad 1 LSTICK_RIGHT" : "pad 1 LSTICK_LEFT");
        while (editor.currentTile.y != y) run(editor.currentTile.y < y ? "pad 1 LSTICK_UP" : "pad 1 LSTICK_DOWN");
    }

    /// <summary>LB until the current placeable type is this one.</summary>
    private static void choose(BlockType type)
    {
        BlockType[] types = Fields.Get<BlockType[]>(editor, "_availableBLockTypes");
        while (types[Fields.Get<int>(editor, "_currentBlockTypeIndex")] != type) run("pad 1 LB");
    }

    private static void place(int x, int y, BlockType type)
    {
        choose(type);
        moveTo(x, y);
        run("pad 1 A");
    }

    /// <summary>Enters the selected counter or swipe menu, steps it right, leaves it.</summary>
    private static void stepRight()
    {
        run("pad 1 A", "pad 1 LSTICK_RIGHT", "pad 1 A");
    }

    private static void press(string button, int times)
    {
        run(Enumerable.Repeat("pad 1 " + button, times).ToArray());
    }

    /// <summary>A goal from post (x, y1) to post (x, y2), opening to the right.</summary>
    private static void goal(int x, int y1, int y2)
    {
        place(x, y1, BlockType.GOAL_POST);
        moveTo(x, y2);
        run("pad 1 A");
    }

    /// <summary>From the editor: the menu's Save level, then saveAs.</summary>
    private static string save(string name)
    {
        run("pad 1 START", "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 A");
        return saveAs(name);
    }

    /// <summary>
    /// In the save menu with the name field selected: the name typed over the old one, Save, and
    /// what the screen then shows.
    /// </summary>
    private static string saveAs(string name)
    {
        MyUI.TextFieldClass field = UnityEngine.Object.FindObjectsOfType<MyUI.TextFieldClass>().FirstOrDefault();
        run("pad 1 A");
        run(Enumerable.Repeat("key Backspace", field.textValue.Length).ToArray());
        return run("type " + name, "key Return", "pad 1 DPAD_DOWN", "pad 1 A", "show");
    }

    /// <summary>From the save menu back to editing: B, then the menu's Resume.</summary>
    private static void back()
    {
        run("pad 1 B", "pad 1 DPAD_UP", "pad 1 DPAD_UP", "pad 1 A");
    }

    private static string dialog(string show)
    {
        return show.Split('\n').FirstOrDefault(l => l.StartsWith("dialog "));
    }

    [Fact]
    public void EditingMovesPlacesPaintsRemovesTurnsZoomsAndRethemes()
    {
        run("pad 1 A");
        Assert.Equal(BlockType.BASE_BLOCK, at(0, 0).typeOfBlock);

        // paint: hold A and move
        run("pad 1 LSTICK_RIGHT", "padhold 1 A", "pad 1 LSTICK_RIGHT", "pad 1 LSTICK_RIGHT", "padrelease 1 A");
        Assert.All(new[] { 1, 2, 3 }, x => Assert.NotNull(at(x, 0)));
        // a held stick moves on after half a second, up to the edge of the view
        run("padhold 1 LSTICK_LEFT", "wait 1.5", "padrelease 1 LSTICK_LEFT");
        Assert.Equal(-7, editor.currentTile.x);

        moveTo(2, 0);
        run("pad 1 B");
        Assert.Null(at(2, 0));

        // LB and RB cycle the six placeable types, shown by their icon
        UnityEngine.UI.Image display = Fields.Get<UnityEngine.UI.Image>(editor, "_blockTypeDisplayer");
        run("pad 1 LB");
        Assert.Equal("SpawnPointImage", display.sprite.name);
        run("pad 1 RB", "pad 1 RB");
        Assert.Equal("GoalPostBlockImage", display.sprite.name);

        place(5, 1, BlockType.SHOOTY_BLOCK);
        ShootyBlockClass shooty = (ShootyBlockClass)at(5, 1);
        Vector3 direction = shooty.targetDirection;
        run("pad 1 DPAD_RIGHT");
        Assert.NotEqual(direction, shooty.targetDirection);
        run("pad 1 DPAD_LEFT");
        Assert.Equal(direction, shooty.targetDirection);

        // zoom: 24 to 60 blocks across, 2 a step
        float start = Camera.main.transform.position.z;
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN");
        float far = Camera.main.transform.position.z;
        run("pad 1 DPAD_UP");
        Assert.True(far < Camera.main.transform.position.z && Camera.main.transform.position.z < start);

        run("pad 1 RT");
        Assert.Equal("Snowland", level.EnvironmentData.name);
        Assert.Equal("Snowland_Shooty", ((ShootyBlockClass)at(5, 1)).GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.name);
        run("pad 1 LT");
        Assert.Equal("Grassland", level.EnvironmentData.name);

        BaseBlockClass before = at(0, 0);
        run("pad 1 Y");
        Assert.NotSame(before, at(0, 0));
        Assert.StartsWith("Grassland_", at(0, 0).getMaterial().name);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void BlockSettingsApplyKeepsThemAndCancelDropsThem()
    {
        // shooty block: Apply is selected first; up goes through the settings to the directions
        place(0, 0, BlockType.SHOOTY_BLOCK);
        ShootyBlockClass shooty = (ShootyBlockClass)at(0, 0);
        run("pad 1 X");
        Assert.Contains("selected Apply\n", run("show"));
        foreach (string setting in new[] { "TriggerType", "TriggerRange", "Cooldown", "Range", "Power" })
        {
            run("pad 1 LSTICK_UP");
            Assert.Contains("selected " + setting + "\n", run("show"));
            stepRight();
        }
        run("pad 1 LSTICK_UP", "pad 1 LSTICK_RIGHT", "pad 1 A");   // the Down button
        press("LSTICK_DOWN", 6);
        run("pad 1 A");
        Assert.Equal((Vector3.down, 800f, 12f, 3f, 6f, ShootyBlockClass.ActivationType.Timed),
            (shooty.targetDirection, shooty.ShotForce, shooty.Range, shooty.Cooldown, shooty.TriggerRange, shooty.triggerType));

        run("pad 1 X");
        press("LSTICK_UP", 5);
        stepRight();
        press("LSTICK_DOWN", 5);
        run("pad 1 LSTICK_RIGHT", "pad 1 A");   // Cancel
        Assert.Equal(800f, shooty.ShotForce);

        // spawn point team, springy island force and constraints, goal team
        place(3, 0, BlockType.SPAWN_POINT);
        run("pad 1 X", "pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_DOWN", "pad 1 A");
        Assert.Equal(Team.RED_TEAM, ((SpawnBlockClass)at(3, 0)).TeamTag);

        place(-3, 0, BlockType.SPRINGY_BLOCK);
        SpringyIslandClass springy = (SpringyIslandClass)at(-3, 0).parent;
        run("pad 1 X", "pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_DOWN", "pad 1 LSTICK_DOWN", "pad 1 A");
        Assert.Equal((300f, RigidbodyConstraints.FreezeAll), (springy.normalizedForce, springy.constraints));

        goal(-5, -2, 1);
        GoalIslandClass goalIsland = (GoalIslandClass)at(-5, -2).parent;
        Assert.Equal(Team.RED_TEAM, goalIsland.teamTag);
        moveTo(-5, -2);
        run("pad 1 X", "pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_DOWN", "pad 1 A");
        Assert.Equal(Team.BLUE_TEAM, goalIsland.teamTag);
        Assert.All(goalIsland.blocks, b => Assert.Equal("Grassland_GoalWhite", b.getMaterial().name));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void MenuResumesMakesNewSavesLoadsDeletesAndExits()
    {
        place(0, 0, BlockType.BASE_BLOCK);
        run("pad 1 START");
        Assert.Contains("text Resume: \"Resume\"\ntext Newlevel: \"New level\"\ntext Savelevel: \"Save level\"\n" +
            "text Loadlevel: \"Load level\"\ntext Exit: \"Exit\"\nselected Resume\n", run("show"));
        run("pad 1 A");
        Assert.True(editor.enabled);
        Assert.DoesNotContain("text Resume", run("show"));

        // new level: asks first when there are changes
        run("pad 1 START", "pad 1 DPAD_DOWN", "pad 1 A");
        Assert.Equal("dialog MenuPrompt: \"Are you sure you want to discard changes?\"", dialog(run("show")));
        run("pad 1 A");
        Assert.Empty(level.getLevelBlocks());
        Assert.True(editor.enabled);
        LevelClass unchanged = level;
        Assert.Null(dialog(run("pad 1 START", "pad 1 DPAD_DOWN", "pad 1 A", "show")));
        Assert.NotSame(unchanged, level);

        place(2, 0, BlockType.SPAWN_POINT);
        Assert.Equal("dialog SpawnPointDialog: \"A level requires at least one spawnpoint per player (you only placed 1) Save anyway?\"",
            dialog(save("Hills")));
        Assert.Equal("dialog SpawnPointDialog: \"save successful!\"", dialog(run("pad 1 A", "show")));
        Assert.True(File.Exists("CustomLevels/Hills/levelData.txt") && File.Exists("CustomLevels/Hills/levelScreenshot.png"));
        run("pad 1 A", "pad 1 DPAD_RIGHT", "pad 1 A");     // ok, Back
        Assert.Contains("selected Savelevel\n", run("show"));

        // load level: the grid of levels with previews; X picks a random one, Y deletes a custom one
        run("pad 1 DPAD_DOWN", "pad 1 A", "wait 0.1");
        string show = run("show");
        Assert.Contains("text LevelName: \"Pitch\"\ntext LevelName: \"Plateau\"\ntext LevelName: \"Hills\"\n", show);
        Assert.Contains("text LevelInfo: \"Standard Level\"\n", show);
        LoadLevelClass load = UnityEngine.Object.FindObjectsOfType<LoadLevelClass>().FirstOrDefault();
        run("pad 1 X");
        Assert.NotEqual(0, Fields.Get<int>(load, "_currentlySelectedX"));
        while (Fields.Get<int>(load, "_currentlySelectedX") != 2) run("pad 1 LSTICK_RIGHT");
        Assert.Contains("text LevelInfo: \"Custom Level\"\n", run("show"));
        Assert.Equal("dialog DeleteDialog: \"Are you sure you want to delete level Hills?\"", dialog(run("pad 1 Y", "show")));
        run("pad 1 A");
        Assert.False(Directory.Exists("CustomLevels/Hills"));
        Assert.DoesNotContain("\"Hills\"", run("show"));
        run("pad 1 A");
        Assert.Equal("Pitch", level.name);
        Assert.NotEmpty(level.getLevelBlocks());
        Assert.True(editor.enabled);
        run("pad 1 RT");                        // on from the loaded level's theme
        Assert.Equal("Grassland", level.EnvironmentData.name);

        run("pad 1 START", "pad 1 DPAD_UP");
        Assert.Contains("scene StartMenuScene\n", run("pad 1 A"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ASavedLevelIsInThePoolAfterANewStartAndIsPlayed()
    {
        run("pad 1 RT", "pad 1 DPAD_DOWN");     // Snowland, zoomed out
        choose(BlockType.BASE_BLOCK);
        moveTo(-4, -1);
        run("padhold 1 A");
        press("LSTICK_RIGHT", 8);
        run("padrelease 1 A");
        place(-3, 0, BlockType.SPAWN_POINT);
        run("pad 1 X", "pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_DOWN", "pad 1 A");
        place(3, 0, BlockType.SPAWN_POINT);
        place(0, 0, BlockType.SHOOTY_BLOCK);
        run("pad 1 DPAD_LEFT", "pad 1 X", "pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_DOWN", "pad 1 A");
        place(0, 3, BlockType.SPRINGY_BLOCK);
        run("pad 1 X", "pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_UP");
        stepRight();
        run("pad 1 LSTICK_DOWN", "pad 1 LSTICK_DOWN", "pad 1 A");
        save("Hills");
        run("pad 1 A", "pad 1 A");
        string[] saved = File.ReadAllLines("CustomLevels/Hills/levelData.txt");
        Assert.Equal(new[] { "NAME: Hills", "CAMERA_OFFSET: 24.382687", "ENVIRONMENT: Snowland" }, saved.Take(3));
        Assert.Contains("ISLAND: SPRINGY_ISLAND 300 lock all", saved);

        // a new start: the pool reads the level back as it was saved; New Game and Deathmatch list it
        PlayerHost.Setup();
        run("pad 1 A", "wait 0.2");
        Assert.Equal(saved, LevelParserClass.ParseLevel(LevelPoolClass.Instance.getLevel("Hills")));
        Assert.Equal(new[] { GamemodeType.DEATHMATCH, GamemodeType.KING_OF_THE_HILL }, LevelPoolClass.Instance.getLevel("Hills").SupportedGamemodes);
        run("pad 1 A", "pad 1 A", "wait 0.1");
        Assert.Contains("text LevelName: \"Plateau\"\ntext LevelName: \"Hills\"\n", run("show"));
        run("pad 1 LSTICK_RIGHT", "pad 1 A", "wait 0.1");
        run("pad 1 A", "pad 2 A", "wait 0.5", "pad 1 A", "pad 2 A", "wait 0.1", "pad 1 A", "pad 1 A", "wait 3");
        Assert.Equal("Hills", LevelClass.Instance.gameData.levelPrefab.name);
        // a free-for-all on a level with a team spawn: the second player takes it
        Assert.Equal(new[] { 6f, -6f }, LevelClass.Instance.activePlayers.Select(p => p.transform.position.x));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void PlacementFollowsTheMarker()
    {
        LevelEditorMarkerClass marker = UnityEngine.Object.FindObjectsOfType<LevelEditorMarkerClass>().FirstOrDefault();
        place(0, 0, BlockType.BASE_BLOCK);
        Assert.False(marker.getCanPlace());     // an occupied tile

        // a spawn point needs room above it, and nothing goes on top of one
        place(2, 1, BlockType.BASE_BLOCK);
        place(2, 0, BlockType.SPAWN_POINT);
        Assert.Null(at(2, 0));
        place(4, 0, BlockType.SPAWN_POINT);
        place(4, 1, BlockType.BASE_BLOCK);
        Assert.Null(at(4, 1));
        run("pad 1 B");                         // B above a spawn point removes it
        Assert.Null(at(4, 0));
        // a block removed under another leaves no room for a spawn point
        place(7, 1, BlockType.BASE_BLOCK);
        place(7, 0, BlockType.BASE_BLOCK);
        choose(BlockType.SPAWN_POINT);
        run("pad 1 B");
        Assert.False(marker.getCanPlace());
        run("pad 1 A");
        Assert.Null(at(7, 0));

        // the second goal post must be in line with the first and leave the goal's room free
        place(-5, -2, BlockType.GOAL_POST);
        moveTo(-4, -1);
        Assert.False(marker.getCanPlace());
        moveTo(-5, 1);
        Assert.True(marker.getCanPlace());
        run("pad 1 A");
        GoalIslandClass first = (GoalIslandClass)at(-5, 1).parent;
        Assert.Equal((4, 4, Team.RED_TEAM, Vector2.right), (first.getAllPosts().Length, first.getAllWalls().Length, first.teamTag, first.Direction));

        place(4, 0, BlockType.BASE_BLOCK);
        place(5, -2, BlockType.GOAL_POST);
        moveTo(5, 1);
        Assert.False(marker.getCanPlace());
        moveTo(4, 0);
        run("pad 1 B");
        moveTo(5, 1);
        run("pad 1 A");
        Assert.Equal(Team.BLUE_TEAM, ((GoalIslandClass)at(5, 1).parent).teamTag);    // teams alternate

        // a lone post goes when the block type changes
        place(0, 3, BlockType.GOAL_POST);
        run("pad 1 LB");
        Assert.Null(at(0, 3));

        // D-pad left or right flips a goal; B on any piece removes the whole goal
        moveTo(-5, 0);
        run("pad 1 DPAD_LEFT");
        Assert.Equal(Vector2.left, first.Direction);
        run("pad 1 B");
        Assert.True(first == null);
        Assert.DoesNotContain(level.getLevelBlocks(), b => b.indexInLevel.x < -4);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void SavingChecksSpawnsGoalsAndNamesAndANootballLevelComesBack()
    {
        place(0, 0, BlockType.BASE_BLOCK);
        Assert.Equal("dialog SpawnPointDialog: \" Unable to save - Level requires atleast one player spawn\"", dialog(save("Goals")));
        run("pad 1 A");
        back();
        place(2, 0, BlockType.SPAWN_POINT);
        Assert.Contains("Save anyway?", dialog(save("Goals")));
        run("pad 1 DPAD_RIGHT", "pad 1 A");     // no
        Assert.False(Directory.Exists("CustomLevels/Goals"));
        back();

        // a Nootball level needs an item spawn and a goal for each team
        goal(-5, -2, 1);
        Assert.Equal("dialog NootballDialog: \"Unable to save - Item spawn is required on Nootball level\"", dialog(save("Goals")));
        run("pad 1 A");
        back();
        place(0, 1, BlockType.PICKUP_SPAWN_POINT);
        Assert.Equal("dialog NootballDialog: \"Unable to save - Level requires goal for both teams (modify goal to select team)\"",
            dialog(save("Goals")));
        run("pad 1 A");
        back();
        goal(5, -2, 1);

        // a standard level's name is refused, an existing custom level's is asked about
        save("Plateau");
        Assert.Equal("dialog SpawnPointDialog: \"level already exists as standard level and cannot be overwritten\"", dialog(run("pad 1 A", "show")));
        Assert.True(editor.isDirty);        // nothing was saved
        run("pad 1 A", "pad 1 DPAD_UP");
        saveAs("Goals");
        Assert.Equal("dialog SpawnPointDialog: \"save successful!\"", dialog(run("pad 1 A", "show")));
        Assert.False(editor.isDirty);
        run("pad 1 A", "pad 1 A", "pad 1 A");
        Assert.Equal("dialog SpawnPointDialog: \"level already exists. overwrite?\"", dialog(run("show")));
        File.Delete("CustomLevels/Goals/levelData.txt");
        Assert.Equal("dialog SpawnPointDialog: \"save successful!\"", dialog(run("pad 1 A", "show")));
        Assert.True(File.Exists("CustomLevels/Goals/levelData.txt"));

        // after a new start: a Nootball level with its goals, listed for Nootball
        PlayerHost.Setup();
        run("pad 1 A", "wait 0.2");
        LevelClass goals = LevelPoolClass.Instance.getLevel("Goals");
        Assert.Equal(new[] { GamemodeType.NOOTBALL }, goals.SupportedGamemodes);
        Assert.Equal(new[] { (Team.RED_TEAM, Vector2.right, 8), (Team.BLUE_TEAM, Vector2.right, 8) },
            goals.Islands.OfType<GoalIslandClass>().Select(g => (g.teamTag, g.Direction, g.blocks.Count)));
        run("pad 1 DPAD_UP", "pad 1 A", "pad 1 A", "wait 0.1");
        Assert.Contains("text LevelName: \"Pitch\"\ntext LevelName: \"Goals\"\n", run("show"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void TheLevelFileHoldsEachIslandAndBlockKindAndReadsThemBack()
    {
        goal(-5, -2, 1);
        moveTo(-5, 0);
        run("pad 1 DPAD_RIGHT");                // flipped: it opens to the left
        LevelClass edited = level;
        foreach (int x in new[] { 0, 1, 2 })
        {
            edited.addBlockAt(new Vector3(x, 0, 0), BlockType.BASE_BLOCK);
        }
        edited.addBlockAt(new Vector3(3, 0, 0), BlockType.SHOOTY_BLOCK).set(new[] { "UP", "8", "3", "6", "Timed", "20", "2" });
        ((SpawnBlockClass)edited.addBlockAt(new Vector3(0, 1, 0), BlockType.SPAWN_POINT)).setTeamTag(Team.BLUE_TEAM);
        edited.addBlockAt(new Vector3(2, 1, 0), BlockType.PICKUP_SPAWN_POINT);
        edited.addBlockAt(new Vector3(5, 3, 0), BlockType.SPRINGY_BLOCK);
        edited.addBlockAt(new Vector3(6, 3, 0), BlockType.SPRINGY_BLOCK);
        SpringyIslandClass springy = (SpringyIslandClass)at(5, 3).parent;
        springy.normalizedForce = 150;
        springy.constraints = SpringyIslandClass.stringifiedConstraints[2].second;
        edited.addBlockAt(new Vector3(-3, 4, 0), BlockType.MOVING_BLOCK);

        string[] lines = LevelParserClass.ParseLevel(edited);
        Assert.Equal(new[] { "ISLAND: GOAL_ISLAND RED_TEAM -1 0", "ISLAND: BASE_ISLAND", "ISLAND: BASE_ISLAND", "ISLAND: BASE_ISLAND",
            "ISLAND: SPRINGY_ISLAND 150 lock vertical", "ISLAND: MOVING_ISLAND" }, lines.Where(l => l.StartsWith("ISLAND: ")));
        Assert.Contains("BLOCK: SHOOTY_BLOCK(3.0, 0.0, 0.0); UP 8 3 6 Timed 20 2", lines);
        Assert.Contains("BLOCK: SPAWN_POINT(0.0, 1.0, 0.0); BLUE_TEAM", lines);
        Assert.Contains("BLOCK: PICKUP_SPAWN_POINT(2.0, 1.0, 0.0);", lines);
        Assert.Contains("BLOCK: GOAL_POST(-5.0, -2.0, 0.0)Grassland_GoalBlack; True", lines);
        Assert.Contains("BLOCK: BASE_BLOCK(1.0, 0.0, 0.0)" + at(1, 0).getMaterial().name + ";", lines);

        LevelClass read = LevelParserClass.AssembleLevel(lines);
        Assert.Equal(lines, LevelParserClass.ParseLevel(read));
        GoalIslandClass goalRead = read.Islands.OfType<GoalIslandClass>().Single();
        Assert.Equal((Team.RED_TEAM, Vector2.left), (goalRead.teamTag, goalRead.Direction));
        Assert.Equal(0, EngineHost.ErrorCount);
    }
}
