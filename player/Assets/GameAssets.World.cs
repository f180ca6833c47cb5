/*
 * Builds the world's Resources assets: block meshes, the block physic material, the themes, the
 * eight block prefabs, an empty level and the level pool. registerWorld drives it in order. It
 * registers the meshes first, keeps the BottomSingle mesh as the shape of most block prefabs, and
 * builds the themes before EmptyLevel, which takes the first theme. blockPrefab gives every block
 * its component, collider, tag, mesh child, image and layer; shootyBlock and goalWallBlock add
 * their own parts on top of it. Each asset is a named placeholder from the shared helpers,
 * registered under a folder path plus its name.
 */
using UnityEngine;
using Player.Scenes;
using MyCollections;
using ActivationType = ShootyBlockClass.ActivationType;

namespace Player
{
    /// <summary>
    /// The world in Resources: block meshes, the block physic material and the eight block prefabs
    /// (World/Blocks), the themes with their backgrounds, lids and material folders
    /// (World/Backgrounds/Themes, World/Blocks/Materials), World/Levels/EmptyLevel and
    /// World/Levels/LevelPool/LevelPool.
    /// </summary>
    public static partial class GameAssets
    {
        /// <summary>
        /// Also sizes the KothTagged and KothShootyTagged material folders in theme, one material
        /// per player.
        /// </summary>
        public const int MAX_PLAYER_COUNT = 4;
        /// <summary>
        /// Size of every block's box collider, also used to place and size the goal line: with x =
        /// 2, the line's centre sits at 2 * 0.5 + 0.25 = 1.25.
        /// </summary>
        public static readonly Vector3 BLOCK_SIZE = new Vector3(2, 2, 2);
        public static readonly string[] THEMES = { "Grassland", "Snowland" };

        const string BLOCKS = "World/Blocks";
        /// <summary>
        /// Each name becomes one mesh asset under World/Blocks/Meshes/blockMeshes.
        /// </summary>
        static readonly string[] BLOCK_MESH_NAMES =
        {
            "BottomLeft", "BottomMiddle", "BottomRight", "BottomSingle",
            "MiddleLeft", "MiddleMiddle", "MiddleRight", "MiddleSingle",
        };

        static void registerWorld()
        {
            // Keeps the BottomSingle mesh, which is the shape of every block prefab except the
            // shooty block; if it stayed null, blockPrefab would add no mesh child.
            Mesh single = null;
            foreach (string name in BLOCK_MESH_NAMES)
            {
                // register returns the asset it was given, so the loop can keep it.
                Mesh m = register(BLOCKS + "/Meshes/blockMeshes", mesh(name));
                if (name == "BottomSingle")
                {
                    single = m;
                }
            }
            // Registers Shooty_0 to Shooty_28 under the shootymeshes folder; only Shooty_0 goes
            // into the shooty block prefab here.
            Mesh[] shootyMeshes = new Mesh[29];
            for (int i = 0; i < shootyMeshes.Length; i++)
            {
                shootyMeshes[i] = register(BLOCKS + "/Meshes/shootymeshes", mesh("Shooty_" + i));
            }
            PhysicMaterial blockPhysics = new PhysicMaterial();
            blockPhysics.name = "BlockPhysicMaterial";
            register(BLOCKS, blockPhysics);

            // Themes keep the order of THEMES, so themes[0] is Grassland, the theme EmptyLevel
            // uses.
            ThemeData[] themes = new ThemeData[THEMES.Length];
            for (int i = 0; i < themes.Length; i++)
            {
                themes[i] = register("World/Backgrounds/Themes", theme(THEMES[i]));
            }

            string prefabs = BLOCKS + "/Prefabs";
            register(prefabs, blockPrefab<BaseBlockClass>("BaseBlock", single));
            register(prefabs, blockPrefab<SpawnBlockClass>("SpawnPoint", single));
            register(prefabs, blockPrefab<PickupSpawnBlockClass>("PickupSpawnPoint", single));
            register(prefabs, blockPrefab<MovingBlockClass>("MovingBlock", single));

            // The springy block gets a body here; it is registered only after that.
            GameObject springy = blockPrefab<SpringyBlockClass>("SpringyBlock", single);
            // its body goes when its springy island awakes (SpringyIslandClass.OnAwake)
            Rigidbody springyBody = springy.AddComponent<Rigidbody>();
            // Without gravity and kinematic, physics does not move the block while it still has
            // this body.
            springyBody.useGravity = false;
            springyBody.isKinematic = true;
            register(prefabs, springy);

            register(prefabs, shootyBlock(shootyMeshes[0]));

            GameObject post = blockPrefab<GoalPostBlockClass>("GoalPostBlock", single);
            // The siren is a child of the goal post, and its light is a grandchild.
            GameObject siren = child(post, "Siren");
            meshChild(siren, "SirenLight", mesh("Siren"), material("Siren"));
            Fields.Set(post.GetComponent<GoalPostBlockClass>(), "_siren", siren.transform);
            // Set again after the siren is added, because blockPrefab set the layer before those
            // children existed.
            post.setLayerRecursively(TILE);
            register(prefabs, post);

            register(prefabs, goalWallBlock(single));

            // The template level: IslandParent is created but not stored in a field here, while
            // LooseBlocks becomes looseBlocksParent.
            GameObject emptyLevel = new GameObject("EmptyLevel");
            emptyLevel.tag = "Level";
            child(emptyLevel, "IslandParent");
            GameObject looseBlocks = child(emptyLevel, "LooseBlocks");
            LevelClass level = Ui.Add<LevelClass>(emptyLevel);
            level.looseBlocksParent = looseBlocks.transform;
            level.pickupLifeTime = 10;
            Fields.Set(level, "_environmentData", themes[0]);
            register("World/Levels", emptyLevel);

            GameObject levelPool = new GameObject("LevelPool");
            GameObject levels = child(levelPool, "Levels");
            // The pool's Levels child becomes the transform that _levelParent points at.
            Fields.Set(Ui.Add<LevelPoolClass>(levelPool), "_levelParent", levels.transform);
            register("World/Levels/LevelPool", levelPool);
        }

        /// <summary>
        /// A block: its class, a collider the size of a block (solid blocks are tagged "solid",
        /// where shooty block shots stop; spawn points are triggers), a mesh child for _blockMesh
        /// and an editor icon for _displayImage. The lid comes from the theme (LevelClass.addBlockAt).
        /// </summary>
        static GameObject blockPrefab<T>(string name, Mesh shape) where T : BaseBlockClass
        {
            GameObject go = new GameObject(name);
            T block = Ui.Add<T>(go);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = BLOCK_SIZE;
            // isSolid is read from the freshly added component, so the block class's own value
            // decides between a solid box and a trigger.
            box.isTrigger = !block.isSolid;
            if (block.isSolid)
            {
                go.tag = "solid";
            }
            // The shooty block passes null here because it builds its own skinned model.
            if (shape != null)
            {
                Fields.Set(block, "_blockMesh", meshChild(go, "Mesh", shape, material(name)));
            }
            Fields.Set(block, "_displayImage", sprite(name + "Image"));
            // Spawn and pickup spawn points go on Spawn, which the collision matrix lets meet only
            // the four player layers; all other blocks go on Tile.
            go.setLayerRecursively(block is SpawnBlockClass || block is PickupSpawnBlockClass ? SPAWN : TILE);
            return go;
        }

        /// <summary>
        /// The shooty block: a skinned mesh with one material slot and an Animator, a right-facing
        /// default (so a new block gets a lid), and a shot that the block fires at players.
        /// </summary>
        static GameObject shootyBlock(Mesh shape)
        {
            // With a null shape this prefab has no Mesh child and no _blockMesh; _mesh is set to
            // the skinned renderer below.
            GameObject go = blockPrefab<ShootyBlockClass>("ShootyBlock", null);
            // Forward stays +z and up becomes -y, which is a half turn about z.
            go.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.down);
            GameObject model = child(go, "ShootyModel");
            SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMesh = shape;
            skin.sharedMaterials = new[] { material("ShootyBlock") };
            model.AddComponent<Animator>();
            model.layer = TILE;

            // The shot is a separate GameObject that is neither parented nor registered; the block
            // reaches it only through _shotPrefab.
            GameObject shot = new GameObject("EnvironmentAirburst");
            shot.tag = "EnvironmentAirburst";
            shot.layer = SHOT;
            SphereCollider shotCollider = shot.AddComponent<SphereCollider>();
            shotCollider.radius = 0.5f;
            shotCollider.isTrigger = true;
            // Shots fly straight, since their body ignores gravity.
            shot.AddComponent<Rigidbody>().useGravity = false;
            Ui.Add<EnvironmentAirburstClass>(shot);

            ShootyBlockClass block = go.GetComponent<ShootyBlockClass>();
            Fields.Set(block, "_shotSoundEventPath", "event:/Sound/Environment/ShootyBlockShot");
            Fields.Set(block, "_shootCooldown", 2f);
            Fields.Set(block, "_range", 10f);
            Fields.Set(block, "_triggerRange", 4f);
            Fields.Set(block, "_triggerType", ActivationType.Movement);
            Fields.Set(block, "_shotSpeed", 10f);
            Fields.Set(block, "_shotForce", 600f);
            Fields.Set(block, "_shotEnergyValue", 1f);
            Fields.Set(block, "_shotPrefab", shot);
            Fields.Set(block, "_targetDirection", Vector3.right);
            // The mask is built from layer names, which works because Register names the layers
            // before any asset is built.
            Fields.Set(block, "targets", (LayerMask)LayerMask.GetMask("Player1", "Player2", "Player3", "Player4"));
            Fields.Set(block, "_mesh", skin);
            return go;
        }

        /// <summary>
        /// The goal wall: its lid parent (turned to the goal's direction) holds the goal line, a
        /// trigger just inside the goal in front of the wall, whose dispatcher the goal island
        /// listens to for the ball (GoalIslandClass.OnLidTriggerEnter).
        /// </summary>
        static GameObject goalWallBlock(Mesh shape)
        {
            // Unlike the shooty block, the goal wall keeps the shared single-block mesh.
            GameObject go = blockPrefab<GoalWallBlockClass>("GoalWallBlock", shape);
            GameObject lidParent = child(go, "LidParent");
            // Placed half a block plus 0.25 from the lid parent along x. With a 0.5-wide box, the
            // line spans x = 1.0 to 1.5, just beyond the block face at 1.
            GameObject goalLine = child(lidParent, "GoalLine", new Vector3(BLOCK_SIZE.x * 0.5f + 0.25f, 0, 0));
            BoxCollider line = goalLine.AddComponent<BoxCollider>();
            line.size = new Vector3(0.5f, BLOCK_SIZE.y, BLOCK_SIZE.z);
            line.isTrigger = true;
            Ui.Add<CollisionMessageDispatcher>(goalLine);
            // Layered after the goal line is added, so the line is on Tile too.
            go.setLayerRecursively(TILE);
            Fields.Set(go.GetComponent<GoalWallBlockClass>(), "_lidParent", lidParent.transform);
            return go;
        }

        /// <summary>
        /// A theme: background (backdrop, trees, the Tootmore) and lid prefabs, music and ambience,
        /// and its block materials in World/Blocks/Materials/name/{Default,Special,KothTagged,
        /// KothShootyTagged}, the two tagged folders with one material per possible player.
        /// </summary>
        static ThemeData theme(string name)
        {
            ThemeData theme = ScriptableObject.CreateInstance<ThemeData>();
            theme.name = name;

            GameObject background = new GameObject(name + "Background");
            // The backdrop sits at z = 40, behind the trees at z = 30 and the Tootmore at z = 35.
            meshChild(background, "Backdrop", mesh(name + "Backdrop"), material(name + "Backdrop")).transform.localPosition = new Vector3(0, 0, 40);
            backgroundTrees(background, name);
            tootmore(background, name);
            // The whole background goes on Background Objects, a layer the collision matrix lets
            // meet nothing.
            background.setLayerRecursively(BACKGROUND_OBJECTS);

            GameObject lid = new GameObject(name + "BlockLid");
            BlockLidController lidController = Ui.Add<BlockLidController>(lid);
            Material lidMaterial = material(name + "Lid");
            // All three lid shapes share the theme's single lid material.
            Fields.Set(lidController, "_straightLid", meshChild(lid, "StraightLid", mesh("StraightLid"), lidMaterial).gameObject);
            Fields.Set(lidController, "_singleLid", meshChild(lid, "SingleLid", mesh("SingleLid"), lidMaterial).gameObject);
            Fields.Set(lidController, "_endingLid", meshChild(lid, "EndingLid", mesh("EndingLid"), lidMaterial).gameObject);

            // These folders must match the folder names stored on the theme below (name + "/",
            // Default, Special, KothTagged, KothShootyTagged). For Grassland, Grassland_Default_0
            // to Grassland_Default_3 go under that theme's Default folder.
            string folder = ThemeData.topBlockMaterialsFolderName + name + "/";
            registerMaterials(folder + "Default", name + "_Default_", 4);
            registerMaterials(folder + "Special", name + "_Special_", 2);
            registerMaterials(folder + "KothTagged", name + "_KothTagged_", MAX_PLAYER_COUNT);
            registerMaterials(folder + "KothShootyTagged", name + "_KothShootyTagged_", MAX_PLAYER_COUNT);
            // The only entry of _specialBlockMatFolderNames; it pairs 0.1 with the Special folder
            // registered above.
            FloatStringPair special = new FloatStringPair();
            special.first = 0.1f;
            special.second = "Special";

            Fields.Set(theme, "_background", background);
            Fields.Set(theme, "_blockLidPrefab", lid);
            Fields.Set(theme, "_musicEventPath", "event:/Music/" + name);
            Fields.Set(theme, "_ambienceSoundPath", "event:/Ambience/" + name);
            Fields.Set(theme, "_topBlockMatFolderName", name + "/");
            Fields.Set(theme, "_defaultBlockMatFolderName", "Default");
            Fields.Set(theme, "_specialBlockMatFolderNames", new[] { special });
            Fields.Set(theme, "_kothTaggedBlockMatFolderName", "KothTagged");
            Fields.Set(theme, "_kothShootyTaggedMaterialFolderName", "KothShootyTagged");
            Fields.Set(theme, "_shootyBlockMaterial", material(name + "_Shooty"));
            Fields.Set(theme, "_kothUntaggedMaterial", material(name + "_KothUntagged"));
            Fields.Set(theme, "_kothBlackTeamMaterial", material(name + "_KothBlack"));
            Fields.Set(theme, "_kothWhiteTeamMaterial", material(name + "_KothWhite"));
            Fields.Set(theme, "_shootyblockUntaggedMaterial", material(name + "_ShootyKothUntagged"));
            Fields.Set(theme, "_kothShootyBlackTeamMaterial", material(name + "_ShootyKothBlack"));
            Fields.Set(theme, "_kothShootyWhiteTeamMaterial", material(name + "_ShootyKothWhite"));
            Fields.Set(theme, "_nootballGoalBlackTeamMaterial", material(name + "_GoalBlack"));
            Fields.Set(theme, "_nootballGoalWhiteTeamMaterial", material(name + "_GoalWhite"));
            return theme;
        }

        /// <summary>
        /// Trees along the backdrop, each swaying with a random "Blend" of its Animator
        /// (TreeRandAnimator, at Start).
        /// </summary>
        static void backgroundTrees(GameObject background, string theme)
        {
            Mesh shape = mesh(theme + "Tree");
            Material look = material(theme + "Tree");
            for (int i = 0; i < 4; i++)
            {
                // Four trees at x = -30, -10, 10 and 30, each at y = -4 and z = 30 inside the
                // background.
                GameObject tree = child(background, "Tree" + i, new Vector3(-30 + 20 * i, -4, 30));
                meshChild(tree, "TreeModel", shape, look);
                tree.AddComponent<Animator>();
                Ui.Add<TreeRandAnimator>(tree);
            }
        }

        /// <summary>
        /// The Tootmore, a three-headed watcher in the background: on a kill in a match, with the
        /// chance _onDeathTriggerChange, one head blends its face in over _interpolationDuration,
        /// holds it for _activatedDuration and blends it out (HeadBlendshapeController, blendshape 0
        /// of the head's skinned mesh).
        /// </summary>
        static void tootmore(GameObject background, string theme)
        {
            GameObject go = child(background, "Tootmore", new Vector3(20, 2, 35));
            Material look = material(theme + "Tootmore");
            meshChild(go, "Body", mesh("TootmoreBody"), look);
            for (int i = 0; i < 3; i++)
            {
                // Three heads at x = -3, 0 and 3, four units above the Tootmore's origin; they
                // share its material and the TootmoreHead mesh.
                GameObject head = child(go, "Head" + i, new Vector3(-3 + 3 * i, 4, 0));
                SkinnedMeshRenderer face = child(head, "HeadModel").AddComponent<SkinnedMeshRenderer>();
                face.sharedMesh = mesh("TootmoreHead");
                face.sharedMaterial = look;
                // Each head controller uses blendshape 0 of its head's skinned mesh.
                Fields.Set(Ui.Add<HeadBlendshapeController>(head), "_blendShapeIndex", 0);
            }
            TootmoreBlendshapeController controller = Ui.Add<TootmoreBlendshapeController>(go);
            Fields.Set(controller, "_onDeathTriggerChange", 0.3f);
            Fields.Set(controller, "_interpolationDuration", 0.25f);
            Fields.Set(controller, "_activatedDuration", 1.5f);
        }

        /// <summary>
        /// Registers materials named prefix0 up to prefix(count - 1) in folder; a count of zero
        /// registers none.
        /// </summary>
        static void registerMaterials(string folder, string prefix, int count)
        {
            for (int i = 0; i < count; i++)
            {
                register(folder, material(prefix + i));
            }
        }
    }
}
