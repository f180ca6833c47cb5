using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game's layers, layer collision matrix and Resources assets, as the Unity project holds
    /// them: GlobalVariables, the world (blocks, themes, levels) and the art the scripts load by
    /// path. Art is a blank placeholder with a name. Register runs after EngineHost.Reset and
    /// before the first scene loads.
    ///   GameAssets.cs          Register, layers and collision matrix, placeholder art
    ///   GameAssets.Globals.cs  GlobalVariables prefab, characters, digits, font, gear
    ///   GameAssets.World.cs    block meshes and prefabs, themes, EmptyLevel, LevelPool
    ///   GameAssets.Levels.cs   the standard levels, read from Data/Levels/*.txt
    /// </summary>
    public static partial class GameAssets
    {
        public const int TILE = 8;
        public const int SPAWN = 9;
        public const int PICKUP = 10;
        public const int SHIELD = 11;
        public const int SHOT = 12;
        public const int UNSTOPPABLE = 13;
        public const int PLAYER1 = 14;
        public const int BACKGROUND_OBJECTS = 18;

        public static void Register()
        {
            clearCaches();
            registerLayers();
            registerCollisionMatrix();
            using (EngineHost.BuildingAssets())
            {
                registerGlobalVariables();
                registerWorld();
                registerStandardLevels();
            }
            // Parsing the levels above made GlobalVariables.instance an asset copy; the game makes
            // its own on first use.
            Fields.SetStatic(typeof(GlobalVariables), "gvInstance", null);
        }

        /// <summary>
        /// Static caches in src that hold assets of an earlier Register (after EngineHost.Reset they
        /// are destroyed), so that the game loads these ones; and the controllers, whose listeners
        /// belong to the scenes destroyed.
        /// </summary>
        static void clearCaches()
        {
            Fields.SetStatic(typeof(GlobalVariables), "gvInstance", null);
            Fields.SetStatic(typeof(ThemeDataHolder), "themeDatas", null);
            typeof(LevelClass).GetProperty("blockPrefabs").SetValue(null, null);
            Fields.SetStatic(typeof(BaseBlockClass), "MiddleMiddle", null);
            Fields.SetStatic(typeof(ShootyBlockClass), "meshes", null);
            Fields.SetStatic(typeof(MyUI.NumberHolderClass), "numbers", null);
            Fields.SetStatic(typeof(ScoreNumbers), "numbers", null);
            Fields.SetStatic(typeof(MyUI.TextClass), "majkFont", null);
            Fields.SetStatic(typeof(GearMaterials), "INSTANCE", null);
            Fields.SetStatic(typeof(MyInput.InputClass), "_instances", new Dictionary<int, MyInput.InputClass>());
        }

        static void registerLayers()
        {
            EngineHost.SetLayerName(0, "Default");
            EngineHost.SetLayerName(1, "TransparentFX");
            EngineHost.SetLayerName(2, "Ignore Raycast");
            EngineHost.SetLayerName(4, "Water");
            EngineHost.SetLayerName(5, "UI");
            EngineHost.SetLayerName(TILE, "Tile");
            EngineHost.SetLayerName(SPAWN, "Spawn");
            EngineHost.SetLayerName(PICKUP, "Pickup");
            EngineHost.SetLayerName(SHIELD, "Shield");
            EngineHost.SetLayerName(SHOT, "Shot");
            EngineHost.SetLayerName(UNSTOPPABLE, "Unstoppable");
            for (int i = 0; i < 4; i++)
            {
                EngineHost.SetLayerName(PLAYER1 + i, "Player" + (i + 1));
            }
            EngineHost.SetLayerName(BACKGROUND_OBJECTS, "Background Objects");
        }

        /// <summary>
        /// Every pair meets unless ignored here. Blocks are on Tile (spawn and pickup spawn points on
        /// Spawn), player n on Player n, shields on Shield, player shots on Shot and charged or
        /// swallowed shots on Unstoppable (ShootAbility), the shooty blocks' shots on Shot, pickups
        /// on Pickup (LevelClass.spawnPickup).
        /// </summary>
        static void registerCollisionMatrix()
        {
            for (int layer = 0; layer < 32; layer++)
            {
                // Background Objects is scenery for the background camera only.
                Physics.IgnoreLayerCollision(BACKGROUND_OBJECTS, layer, true);
                // Spawn points are triggers that only count players (SpawnBlockClass.OnTriggerEnter);
                // a shot touching one would die on it (AirburstClass.handleHit), as would any other
                // hit that is not a player, shield or ball.
                if (layer < PLAYER1 || layer > PLAYER1 + 3)
                {
                    Physics.IgnoreLayerCollision(SPAWN, layer, true);
                }
            }
            // Two plain shots would kill each other (handleHit); only charged shots clash
            // (handleChargedShotCollision needs the SuperCharge tag and a charged shot).
            Physics.IgnoreLayerCollision(SHOT, SHOT, true);
            // A charged shot met by a plain one would die as well: it is not stopped by them.
            Physics.IgnoreLayerCollision(SHOT, UNSTOPPABLE, true);
            // Charged and swallowed shots cannot be sucked (SuckAbility only takes airBurst); the
            // shield would take them in handleWasSucked.
            Physics.IgnoreLayerCollision(UNSTOPPABLE, SHIELD, true);
            // Shots fly through pickups, which only players take; a shot would die on them.
            Physics.IgnoreLayerCollision(SHOT, PICKUP, true);
            Physics.IgnoreLayerCollision(UNSTOPPABLE, PICKUP, true);
            // A shield (a kinematic trigger at its player's head) acts only on shots and the ball
            // (SuckAbility.handleSucked); blocks, players, pickups and other shields it passes.
            Physics.IgnoreLayerCollision(SHIELD, TILE, true);
            Physics.IgnoreLayerCollision(SHIELD, SHIELD, true);
            Physics.IgnoreLayerCollision(SHIELD, PICKUP, true);
            for (int i = 0; i < 4; i++)
            {
                Physics.IgnoreLayerCollision(SHIELD, PLAYER1 + i, true);
            }
        }

        // ---------------------------------------------------------------------------------------
        // placeholder art

        /// <summary>Registers the asset as Resources/folder/(its name), as a file in a Unity project.</summary>
        static T register<T>(string folder, T asset) where T : UnityEngine.Object
        {
            EngineHost.RegisterResource(folder + "/" + asset.name, asset);
            return asset;
        }

        internal static Material material(string name)
        {
            return new Material(name);
        }

        internal static Mesh mesh(string name)
        {
            Mesh m = new Mesh();
            m.name = name;
            return m;
        }

        static Texture2D texture(string name, int width = 64, int height = 64)
        {
            Texture2D t = new Texture2D(width, height);
            t.name = name;
            return t;
        }

        internal static Sprite sprite(string name)
        {
            Texture2D t = texture(name);
            Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        /// <summary>A child GameObject at a local position.</summary>
        internal static GameObject child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A child with a blank mesh in a MeshFilter and a MeshRenderer.</summary>
        internal static MeshFilter meshChild(GameObject parent, string name, Mesh shape, Material look)
        {
            GameObject go = child(parent, name);
            MeshFilter filter = go.AddComponent<MeshFilter>();
            filter.sharedMesh = shape;
            go.AddComponent<MeshRenderer>().sharedMaterial = look;
            return filter;
        }
    }
}
