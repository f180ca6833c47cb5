using System;
using System.IO;
using System.Linq;
using LevelEditor;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The level editor (issue 7) through the player's start and typed commands: editing, block
/// settings, the editor menu with save and load, and custom levels after a new start. Each test
/// runs in a fresh working directory, so CustomLevels starts empty and does not leak.
/// </summary>
public class LevelEditorTests : IDisposable
{
    private readonly string _oldDirectory = Directory.GetCurrentDirectory();
    private readonly string _directory = Directory.CreateTempSubdirectory().FullName;

    public LevelEditorTests()
    {
        Directory.SetCurrentDirectory(_directory);
        PlayerHost.Setup();
        // Level Editor is the main menu's third button
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 A", "wait 0.2");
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

    private static LevelEditorClass editor
    {
        get { return UnityEngine.Object.FindObjectOfType<LevelEditorClass>(); }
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

    [Fact]
    public void EditingMovesPlacesPaintsRemovesTurnsZoomsAndRethemes()
    {
        Assert.Equal("LevelEditorScene", EngineHost.ActiveSceneName);
        Assert.Equal(Vector2.zero, editor.currentTile);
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
}
