using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Gameplay.Gamemodes;
using Gameplay.Gamemodes.KingOfTheHill;
using Gameplay.Gamemodes.Nootball;
using MyCollections;
using Player.Scenes;
using PowerupType = BasePowerupClass.PowerupType;

namespace Player
{
    public static partial class GameAssets
    {
        static partial void plugMatchPrefabs(GlobalVariables globalVariables_)
        {
            MatchAssets.Register(globalVariables_);
        }
    }

    /// <summary>
    /// The match prefabs, as the Unity project holds them, in their plainest working form: only the
    /// objects, components and serialized fields the game's classes look up; art is a blank
    /// placeholder with a name. Built inside EngineHost.BuildingAssets() (GameAssets).
    ///   MatchAssets.cs          Register, the match camera, spawn arrow, effects, pickups and
    ///                           powerups, the ball and the gamemode prefabs (Resources/Gamemodes/TYPE)
    ///   MatchAssets.Gui.cs      the in-game GUI and the post-game screen
    ///   MatchAssets.Players.cs  the two player prefabs with their abilities, shots and shield
    /// </summary>
    public static partial class MatchAssets
    {
        /// <summary>
        /// Plugs the match prefabs into the GlobalVariables prefab and registers the gamemodes.
        /// Needs the digit sprites (uiNumbers/2DSprite) registered before.
        /// </summary>
        public static void Register(GlobalVariables gv)
        {
            gv.cameraPrefab = camera();
            gv.InGameGuiPrefab = inGameGui();
            gv.postGameScreenPrefab = postGameScreen();
            gv.spawnArrowPrefab = spawnArrow();
            gv.airBurstCollisionPrefab = effect("AirBurstCollision", 0.5f);
            gv.landingCloudPrefab = effect("LandingCloud", 0.5f);
            gv.playerHitPrefab = effect("PlayerHit", 0.5f);
            gv.playerJumpPrefab = effect("PlayerJump", 0.5f);
            gv.playerDJumpPrefab = effect("PlayerDoubleJump", 0.5f);
            gv.playerPrefabs = players();
            gv.pickupPrefabs = new[]
            {
                pickup("BombPickup", powerup<BombPowerupClass>("Bomb", PowerupType.BOMB, "Bomb")),
                pickup("AnchorPickup", powerup<AnchorPowerupClass>("Anchor", PowerupType.ANCHOR, "Untagged")),
            };

            register(deathmatch());
            register(kingOfTheHill());
            register(nootball());
        }

        // ---------------------------------------------------------------------------------------
        // camera, spawn arrow, effects

        /// <summary>
        /// The match camera (MainCamera): looks along +z from negative z; the controller moves it
        /// through its Rigidbody (no gravity) and shakes it with the Animator's Screenshake.
        /// </summary>
        static GameObject camera()
        {
            GameObject go = new GameObject("Match Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 5, -20);
            go.AddComponent<Camera>();
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            animator(go, null, new[] { "Screenshake" });
            CameraController controller = Ui.Add<CameraController>(go);
            Fields.Set(controller, "_fPointPadding", 4f);
            Fields.Set(controller, "_levelInsidePadding", 2f);
            Fields.Set(controller, "_levelOutsidePadding", 6f);
            Fields.Set(controller, "_maxSpeed", 20f);
            Fields.Set(controller, "_accelerationForce", 100f);
            Ui.Add<EnableCameraDepthInForward>(go);
            // the game over fade; off until then
            Ui.Add<ColorCorrectionCurves>(go).enabled = false;
            return go;
        }

        /// <summary>Where a dead player drops back in; it steers it while waiting.</summary>
        static GameObject spawnArrow()
        {
            GameObject go = new GameObject("SpawnArrow");
            model(go, "ArrowModel");
            Ui.Add<SpawnArrowController>(go);
            return go;
        }

        /// <summary>A particle effect: a ParticleSystem at its root.</summary>
        static GameObject effect(string name, float duration)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<ParticleSystem>().duration = duration;
            return go;
        }

        // ---------------------------------------------------------------------------------------
        // pickups, powerups, the ball

        /// <summary>
        /// A balloon on the Pickup layer: a trigger the players touch (they carry the Rigidbody),
        /// with the powerup it stores.
        /// </summary>
        static BasePickupClass pickup(string name, BasePowerupClass powerup_)
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer("Pickup");
            SphereCollider trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.8f;
            model(go, "Balloon");
            BasePickupClass pickup = Ui.Add<BasePickupClass>(go);
            Fields.Set(pickup, "OnPickupSpawn", "event:/Sound/Pickups/PickupSpawn");
            Fields.Set(pickup, "OnPickupSound", "event:/Sound/Pickups/PickupTaken");
            Fields.Set(pickup, "OnPickupDisappear", "event:/Sound/Pickups/PickupDisappear");
            Fields.Set(pickup, "OnPickupSpawnPE", effect(name + "SpawnEffect", 0.5f));
            Fields.Set(pickup, "OnPickupTakenPE", effect(name + "TakenEffect", 0.5f));
            Fields.Set(pickup, "OnPickupDespawnPE", effect(name + "DespawnEffect", 0.5f));
            Fields.Set(pickup, "_storedPowerup", powerup_);
            return pickup;
        }

        /// <summary>
        /// A powerup as it is put into play: a loose body in the level's plane.
        /// </summary>
        static BasePowerupClass powerup<T>(string name, PowerupType type, string tag) where T : BasePowerupClass
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.constraints = RigidbodyConstraints.FreezePositionZ;
            go.AddComponent<SphereCollider>().radius = 0.5f;
            model(go, name + "Model");
            BasePowerupClass powerup = Ui.Add<T>(go);
            Fields.Set(powerup, "_type", type);
            Fields.Set(powerup, "_previewImage", GameAssets.sprite(name + "Preview"));
            return powerup;
        }

        /// <summary>The nootball: a ball body tagged Football, swallowed by shields and spat out.</summary>
        static FootBallPowerupClass football()
        {
            GameObject go = new GameObject("Nootball");
            go.tag = "Football";
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.constraints = RigidbodyConstraints.FreezePositionZ;
            go.AddComponent<SphereCollider>().radius = 0.5f;
            model(go, "BallModel");
            FootBallPowerupClass ball = Ui.Add<FootBallPowerupClass>(go);
            Fields.Set(ball, "_type", PowerupType.FOOTBALL);
            Fields.Set(ball, "_previewImage", GameAssets.sprite("NootballPreview"));
            Fields.Set(ball, "_suckDelay", 0.5f);
            return ball;
        }

        // ---------------------------------------------------------------------------------------
        // gamemodes: Resources/Gamemodes/TYPE

        static void register(Gamemode mode)
        {
            EngineHost.RegisterResource(Gamemode.GAMEMODE_RESOURCES_PATH + mode.Type, mode.gameObject);
        }

        static T gamemode<T>(GamemodeType type, string description) where T : Gamemode
        {
            T mode = Ui.Add<T>(new GameObject(type.ToString()));
            Fields.Set(mode, "_previewImage", GameAssets.sprite(type + "Preview"));
            Fields.Set(mode, "_description", description);
            return mode;
        }

        static Gamemode deathmatch()
        {
            DeathmatchGamemode mode = gamemode<DeathmatchGamemode>(GamemodeType.DEATHMATCH,
                "Knock the others out of the arena. Every knockout is a point.");
            Fields.Set(Fields.Get(mode, "_scoreData"), "_lastManStandingValue", 3f);
            return mode;
        }

        static Gamemode kingOfTheHill()
        {
            KingoftheHillGamemode mode = gamemode<KingoftheHillGamemode>(GamemodeType.KING_OF_THE_HILL,
                "Capture the hill with the flag and hold it to score.");
            object score = Fields.Get(mode, "_scoreData");
            Fields.Set(score, "_pointsPerSec", 1f);
            Fields.Set(score, "_lastManStandingValue", 3f);
            Fields.Set(mode, "_maxPointsPerHill", 10f);
            Fields.Set(mode, "_maxRaycastRange", 2f);
            Fields.Set(mode, "_flagPrefab", flag());
            Fields.Set(mode, "_neutralFlagMaterial", GameAssets.material("FlagNeutral"));
            Fields.Set(mode, "_playerFlagMaterials", new[] { GameAssets.material("FlagPlayer1"), GameAssets.material("FlagPlayer2"), GameAssets.material("FlagPlayer3"), GameAssets.material("FlagPlayer4") });
            Fields.Set(mode, "_blackTeamFlagMaterial", GameAssets.material("FlagBlackTeam"));
            Fields.Set(mode, "_whiteTeamFlagMaterial", GameAssets.material("FlagWhiteTeam"));
            Fields.Set(mode, "_flagCapturedPEPrefab", effect("FlagCapturedFirework", 1f));
            Fields.Set(mode, "_flagCapturedEventPath", "event:/Sound/Gamemodes/KingOfTheHill/FlagCaptured");
            Fields.Set(mode, "_startDelay", 3f);
            Fields.Set(mode, "_captureTime", 3f);
            Fields.Set(mode, "_captureReverseTimeDelay", 1f);
            Fields.Set(mode, "_nextHillDelay", 5f);
            return mode;
        }

        /// <summary>The hill's flag: Animator float Taken, renderers, and the firework spot tagged "spawn".</summary>
        static GameObject flag()
        {
            GameObject go = new GameObject("KothFlag");
            animator(go, null, new[] { "Taken" });
            model(go, "Pole");
            model(go, "Cloth");
            GameObject spawn = GameAssets.child(go, "FireworkSpawn", new Vector3(0, 3, 0));
            spawn.tag = "spawn";
            return go;
        }

        static Gamemode nootball()
        {
            NootballGamemode mode = gamemode<NootballGamemode>(GamemodeType.NOOTBALL,
                "Swallow the nootball and spit it into the other team's goal.");
            object score = Fields.Get(mode, "_scoreData");
            Fields.Set(score, "_pointsPerGoal", 1f);
            Fields.Set(score, "_lastManStandingValue", 3f);
            Fields.Set(mode, "_footballPrefab", football());
            Fields.Set(mode, "_onBurpStunDuration", 1f);
            Fields.Set(mode, "timeUntilBallRespawn", 2f);
            Fields.Set(mode, "_screenShake", new FloatyPair(0.5f, 5f));
            // the goal effect has its ParticleSystem on a child
            GameObject goalEffect = new GameObject("GoalMadeEffect");
            GameAssets.child(goalEffect, "Confetti").AddComponent<ParticleSystem>().duration = 2f;
            Fields.Set(mode, "_onGoalMadePEPrefab", goalEffect);
            Fields.Set(mode, "_onBallSpawnPE", effect("BallSpawnEffect", 1f));
            Fields.Set(mode, "_onGoalMadeSoundPath", "event:/Sound/Gamemodes/Nootball/Goal");
            Fields.Set(mode, "_onOwnGoalMadeSoundPath", "event:/Sound/Gamemodes/Nootball/OwnGoal");
            Fields.Set(mode, "_onBallSpawnedSoundPath", "event:/Sound/Gamemodes/Nootball/BallSpawn");
            return mode;
        }

        // ---------------------------------------------------------------------------------------
        // placeholders and helpers

        /// <summary>A blank model: a child with a MeshRenderer.</summary>
        static MeshRenderer model(GameObject parent, string name, Vector3 localPosition = default(Vector3))
        {
            MeshRenderer renderer = GameAssets.child(parent, name, localPosition).AddComponent<MeshRenderer>();
            renderer.sharedMaterial = GameAssets.material(name);
            return renderer;
        }

        /// <summary>An Animator holding the given parameters (the controller's bools and floats; its triggers fire nothing).</summary>
        static Animator animator(GameObject go, string[] bools, string[] floats)
        {
            Animator ani = Ui.Animator(go, bools ?? new string[0]);
            foreach (string f in floats ?? new string[0])
            {
                ani.SetFloat(f, 0);
            }
            return ani;
        }
    }
}
