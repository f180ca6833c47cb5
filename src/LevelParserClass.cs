/*
 * Turns a level into prefixed text lines and builds a level back from such lines. `ParseLevel`
 * writes the name, camera offset and environment, then each island followed by its own blocks.
 * `AssembleLevel` instantiates an empty level prefab and passes each line, minus its prefix, to
 * the handler that the static constructor registered for that prefix. Block lines attach to the
 * most recently created island, so line order carries structure: an island before its blocks, and
 * the environment before blocks that name materials.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelParserClass
{
    /// <summary>
    /// Handlers receive the line with its key prefix already removed.
    /// </summary>
    public delegate void DataParserFunction(LevelClass level_, string str_);

    private static readonly string islandKey = "ISLAND: ";
    private static readonly string blockKey = "BLOCK: ";
    private static readonly string nameKey = "NAME: ";
    private static readonly string cameraOffsetKey = "CAMERA_OFFSET: ";
    private static readonly string environmentKey = "ENVIRONMENT: ";

    /// <summary>
    /// No key is a prefix of another, so at most one handler fires per line.
    /// </summary>
    private static Dictionary<string, DataParserFunction> keyFunctionMapper = new Dictionary<string, DataParserFunction>();

    static LevelParserClass()
    {
        keyFunctionMapper.Add(islandKey, handleIslandKey);
        keyFunctionMapper.Add(blockKey, handleBlockKey);
        keyFunctionMapper.Add(nameKey, handleNameKey);
        keyFunctionMapper.Add(cameraOffsetKey, handleCameraKey);
        keyFunctionMapper.Add(environmentKey, handleEnvironmentKey);
    }

    public static string[] ParseLevel(LevelClass level_)
    {
        List<string> levelData = new List<string>();

        BaseIslandClass[] islands = level_.Islands.ToArray();
        levelData.Add("NAME: " + level_.name);
        // The z value is stored negated; `handleCameraKey` multiplies `Vector3.back` by it, so an
        // offset z of -10 is written as 10 and read back as -10.
        levelData.Add("CAMERA_OFFSET: " + -level_.initialCameraOffset.z);
		levelData.Add("ENVIRONMENT: " + level_.EnvironmentData.name);
        for (int i = 0; i < islands.Length; i++)
        {
            // Blocks are written right after their island so that, when read, they land on it as
            // the last island created.
            levelData.Add("ISLAND: " + islands[i].parseIsland());
            foreach (BaseBlockClass bb_ in islands[i].blocks)
            {
                levelData.Add("BLOCK: " + bb_.ToString());
            }
        }
        return levelData.ToArray();
    }
    private static void handleIslandKey(LevelClass level_, string str_)
    {
        // For "SPRINGY_ISLAND 250 lock none" the first space ends the type token; with no space
        // the whole text is the type.
        int islandSpecificContentStartIndex = str_.IndexOf(' ');
        IslandType islandType = parseIslandType(islandSpecificContentStartIndex > 0 ? str_.Remove(islandSpecificContentStartIndex) : str_);
        BaseIslandClass island = null;

        switch (islandType)
        {
            case IslandType.SPRINGY_ISLAND:
                island = level_.createNewIsland<SpringyIslandClass>();
				break;
            case IslandType.MOVING_ISLAND:
                island = level_.createNewIsland<MovingIslandClass>();
				break;
            // Goals are read back as goal islands (with their team and direction, setData).
            case IslandType.GOAL_ISLAND:
                island = level_.createNewIsland<GoalIslandClass>();
                break;
            default:
                island = level_.createNewIsland<BaseIslandClass>();
                break;
        }

        // A type with no data after it keeps the new island's defaults and skips `setData`.
        if (islandSpecificContentStartIndex < 0)
        {
            return;
        }

        // Removing up to the space leaves it at index 0, so the next step strips exactly that
        // space; "SPRINGY_ISLAND 250 lock none" hands "250 lock none" to `setData`.
        str_ = str_.Remove(0, islandSpecificContentStartIndex);
        islandSpecificContentStartIndex = str_.IndexOf(' ');
        if (islandSpecificContentStartIndex < 0)
        {
            return;
        }
        str_ = str_.Remove(0, islandSpecificContentStartIndex + 1);
        island.setData(str_);
    }

    private static void handleBlockKey(LevelClass level_, string str_)
    {
        int startIndex = 0;
        int endIndex = 0;
        try
        {
            // For "BASE_BLOCK(1, 2, 3)grass; a b": '(' is at 10 and ')' at 18, giving index text
            // "(1, 2, 3" and type "BASE_BLOCK".
            startIndex = str_.IndexOf('(');
            endIndex = str_.IndexOf(')');
            Vector3 blockIndex = parseBlockIndex(str_.Substring(startIndex, endIndex - startIndex));
            BlockType blocktype = parseBlockType(str_.Remove(startIndex));

            // Continuing the example, ';' is at 24, so the material name is the 5 characters from
            // 19, "grass". A missing ';' makes `Substring` throw, which is handled by the catch
            // below.
            int materialStartIndex = str_.IndexOf(';', endIndex);

			Material blockMaterial = null;
			// The name lies between ')' and ';'; an empty name has length zero and no material is
			// looked up. (Taken from the ')' on and one short, it would never be found.)
			string materialNameStr = str_.Substring(endIndex + 1, materialStartIndex - endIndex - 1);

            if (materialNameStr.Length > 0)
            {
                blockMaterial = level_.EnvironmentData.getMaterialByName(materialNameStr);
            }

            // Definitions begin at the first space after ';', here 25, and split into "a" and "b".
            int definitionStartIndex = str_.IndexOf(' ', materialStartIndex);

            // The block always goes onto the last island; a block line before any island throws on
            // index -1 and ends in the catch.
            BaseBlockClass blockRef = level_.addBlockAt(blockIndex, blocktype, level_.Islands[level_.Islands.Count - 1]);

            if (blockRef != null)
            {
                if (blockMaterial != null)
                {
                    blockRef.setMaterial(blockMaterial);
                }
                if (definitionStartIndex > 0 && definitionStartIndex < str_.Length)
                {
					string stringOfDefinitions_ = str_.Substring(definitionStartIndex);
					string[] definitions_ = stringOfDefinitions_.Split(new[] { " ", }, StringSplitOptions.RemoveEmptyEntries);
					blockRef.set(definitions_);
                }
            }
        }
        catch(Exception e)
        {
            Debug.Log("string  \"" + str_ + "\" caused exception: " + e + "\nmessage: " + e.Message + "\nblockindexstart: " + startIndex + ", blockindexEnd: " + endIndex);
            // `Application.Quit` is ignored in the editor, so there parsing simply moves on to the
            // next line.
            Application.Quit();
        }
    }

    private static void handleNameKey(LevelClass level_, string str_)
    {
        level_.name = str_;
    }
    private static void handleCameraKey(LevelClass level_, string str_)
    {
        level_.initialCameraOffset = Vector3.back * float.Parse(str_);
    }
	private static void handleEnvironmentKey(LevelClass level_, string str_)
	{
		// Block material lookups go through `EnvironmentData`, which is why `ParseLevel` writes
		// this line before any island.
		level_.setEnvironment(ThemeDataHolder.getThemeData(str_));
	}

    public static LevelClass AssembleLevel(string[] data_)
    {
        if (!LevelClass.blockPrefabsLoaded)
        {   // if for some reason I call this method before the levels awake is called:
            LevelClass.loadBlockPrefabs();
        }

        LevelClass prefedLevel = Resources.Load<LevelClass>("World/Levels/EmptyLevel");
		// The prefab asset itself is not renamed "emptyLevel" here: every new level in the editor
		// would be named so, and the save menu would no longer blank the default "EmptyLevel" name
		// for typing (a typed name would be appended to it).

		LevelClass level = UnityEngine.Object.Instantiate(prefedLevel.gameObject).GetComponent<LevelClass>();
        // `Awake` is called directly, then the object is deactivated so it stays inactive while
        // the handlers add islands and blocks.
        level.Awake();
        level.gameObject.SetActive(false);

        for (int i = 0; i < data_.Length; i++)
        {
            // Every key is tried against each line; lines matching no key are silently ignored.
            foreach (KeyValuePair<string, DataParserFunction> pair in keyFunctionMapper)
            {
                if (data_[i].StartsWith(pair.Key))
                {
                    pair.Value.Invoke(level, data_[i].Remove(0, pair.Key.Length));
                }
            }
        }
        level.isCustom = true;
        level.enabled = true;
        return level;
    }

    /// <summary>
    /// assumes string has the block index in this way: "(1, 2, 3)" with white space optional
    /// </summary>
    /// <param name="str_">  </param>
    /// <returns> returns the block index in a vector3 </returns>
    private static Vector3 parseBlockIndex(string str_)
    {
        Vector3 vectorToReturn_ = new Vector3();
        str_ = str_.Trim(new char[] { '(', ')' });
        // "(1, 2, 3" is trimmed to "1, 2, 3" and split on commas and spaces; fewer than three
        // parts throws, which the block handler catches.
        string[] components = str_.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        vectorToReturn_ = new Vector3(float.Parse(components[0]), float.Parse(components[1]), float.Parse(components[2]));
        return vectorToReturn_;
    }

    private static BlockType parseBlockType(string str_)
    {
        // Unrecognised or misspelled names fall back to a base block rather than failing.
        switch (str_)
        {
            case "SHOOTY_BLOCK":
                return BlockType.SHOOTY_BLOCK;
            case "MOVING_BLOCK":
                return BlockType.MOVING_BLOCK;
            case "PICKUP_SPAWN_POINT":
                return BlockType.PICKUP_SPAWN_POINT;
            case "SPAWN_POINT":
                return BlockType.SPAWN_POINT;
			case "SPRINGY_BLOCK":
				return BlockType.SPRINGY_BLOCK;
			// Goal blocks are written, so they are read back too.
			case "GOAL_POST":
				return BlockType.GOAL_POST;
			case "GOAL_WALL":
				return BlockType.GOAL_WALL;
			default:
                return BlockType.BASE_BLOCK;
        }
    }

    private static IslandType parseIslandType(string str_)
    {
        // Unknown island names fall back to a base island.
        switch (str_)
        {
            case "MOVING_ISLAND":
                return IslandType.MOVING_ISLAND;
            case "SPRINGY_ISLAND":
                return IslandType.SPRINGY_ISLAND;
            // Without this case a goal island would be read back as a base island.
            case "GOAL_ISLAND":
                return IslandType.GOAL_ISLAND;
            default:
                return IslandType.BASE_ISLAND;
        }

    }
}
