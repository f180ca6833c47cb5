using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The standard levels: Data/Levels/*.txt (beside the program) in the level file format, read
    /// by the game's own LevelParserClass into level prefabs under World/Levels/StandardLevels,
    /// each with a blank World/Levels/StandardLevels/name/levelScreenshot. What the level file
    /// does not hold is set here as in the Unity editor.
    /// </summary>
    public static partial class GameAssets
    {
        const string STANDARD_LEVELS = "World/Levels/StandardLevels";

        /// <summary>
        /// The waypoints (world position of the island, seconds to wait there) of each standard
        /// level's moving islands, in the order of the level file. They move sideways: their
        /// height is frozen, as MovingIslandClass's push against gravity (a velocity change of
        /// -gravity every step) would otherwise carry them off upwards.
        /// </summary>
        static readonly Dictionary<string, (Vector3 position, float delay)[][]> MOVING_ISLAND_WAYPOINTS = new Dictionary<string, (Vector3, float)[][]>
        {
            { "Plateau", new[] { new[] { (Vector3.zero, 1f), (new Vector3(-8, 0, 0), 1f) } } },
        };

        static void registerStandardLevels()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Data", "Levels");
            foreach (string file in Directory.GetFiles(folder, "*.txt").OrderBy(x => x, StringComparer.Ordinal))
            {
                LevelClass level = LevelParserClass.AssembleLevel(File.ReadAllLines(file));
                level.isCustom = false;
                Fields.Set(level, "_standardLevelInfo", "Standard Level");
                if (MOVING_ISLAND_WAYPOINTS.ContainsKey(level.name))
                {
                    setWayPoints(level, MOVING_ISLAND_WAYPOINTS[level.name]);
                }
                // a prefab in Resources is active; the parser leaves its level inactive
                level.gameObject.SetActive(true);
                register(STANDARD_LEVELS, level.gameObject);
                register(STANDARD_LEVELS + "/" + level.name, texture(LevelPoolClass.LEVEL_SCREENSHOT_FILE_NAME, 1920, 1080));
            }
        }

        static void setWayPoints(LevelClass level, (Vector3 position, float delay)[][] wayPoints)
        {
            MovingIslandClass[] islands = level.Islands.OfType<MovingIslandClass>().ToArray();
            Type wayPointType = typeof(MovingIslandClass).GetNestedType("WayPoint", System.Reflection.BindingFlags.NonPublic);
            for (int i = 0; i < islands.Length; i++)
            {
                Array points = Array.CreateInstance(wayPointType, wayPoints[i].Length);
                for (int p = 0; p < points.Length; p++)
                {
                    points.SetValue(Activator.CreateInstance(wayPointType, wayPoints[i][p].position, wayPoints[i][p].delay), p);
                }
                Fields.Set(islands[i], "wayPoints", points);
                Fields.Set(islands[i], "maxSpeed", 2f);
                islands[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
            }
        }
    }
}
