using UnityEngine;
using Player.Scenes;
using MyCollections;

namespace Player
{
    /// <summary>
    /// Resources/GlobalVariables/GlobalVariables and what its values point at in Resources: the
    /// two characters' portraits and skin materials, the team gear materials, the digit sprites
    /// and the font.
    /// </summary>
    public static partial class GameAssets
    {
        /// <summary>
        /// The match prefabs of GlobalVariables: playerPrefabs (two, one per CharacterStats),
        /// pickupPrefabs, InGameGuiPrefab, cameraPrefab, postGameScreenPrefab, spawnArrowPrefab,
        /// airBurstCollisionPrefab, landingCloudPrefab, playerHitPrefab, playerJumpPrefab,
        /// playerDJumpPrefab. Implement it in another file of this partial class
        /// (e.g. player/Assets/GameAssets.Match.cs):
        ///     static partial void plugMatchPrefabs(GlobalVariables globalVariables_) { ... }
        /// It runs inside EngineHost.BuildingAssets(), after the layers and this file's assets are
        /// registered and before the world and the levels; anything set here may be overwritten.
        /// </summary>
        static partial void plugMatchPrefabs(GlobalVariables globalVariables_);

        public static readonly string[] SKIN_NAMES = { "Classic", "Forest", "Sunset" };
        public const string RED_TEAM_SKIN = "TeamBlack";
        public const string BLUE_TEAM_SKIN = "TeamWhite";
        public const string WHITE_GEAR_FOLDER = "Player/Gear/TeamWhite";
        public const string BLACK_GEAR_FOLDER = "Player/Gear/TeamBlack";

        static void registerGlobalVariables()
        {
            for (int n = 0; n < 10; n++)
            {
                register("uiNumbers/2DSprite", sprite("number_" + n));
            }
            register("Fonts", new Font("MajkFont"));
            registerGear(WHITE_GEAR_FOLDER);
            registerGear(BLACK_GEAR_FOLDER);

            // _playerParent stays unset: the PlayerParent getter makes the holder on first use
            GameObject prefab = new GameObject("GlobalVariables");
            GlobalVariables gv = Ui.Add<GlobalVariables>(prefab);

            gv.maxPlayerCount = MAX_PLAYER_COUNT;
            gv.blockSize = BLOCK_SIZE;
            gv.killboxLowerBorder = 15;
            gv.killboxHorizontalBorder = 30;
            gv.killboxUpperBorder = 45;
            Fields.Set(gv, "_friendlyFire", false);
            Fields.Set(gv, "_canBlockAlliedShots", true);
            gv.startingLivesFFA = 5;
            gv.controllerAxisButtonDeadZone = 0.1f;
            gv.keyboardControllerIndex = 1;

            gv.countdownTimeInterval = 1.2f;
            gv.countdownImages = new[] { sprite("Countdown3"), sprite("Countdown2"), sprite("Countdown1"), sprite("CountdownGo") };
            gv.countdownSounds = new[] { "event:/Sound/InterfaceSounds/Countdown3", "event:/Sound/InterfaceSounds/Countdown2", "event:/Sound/InterfaceSounds/Countdown1" };
            gv.goSound = "event:/Sound/InterfaceSounds/CountdownGo";
            Fields.Set(gv, "menuMusic", new[] { "event:/Music/MenuMusic" });

            // controller vibration: (left motor, right motor, seconds) and held (left, right)
            gv.playerDeathCtrlVib = new FloatyTuple(1f, 1f, 0.4f);
            gv.playerSpawnCtrlVib = new FloatyTuple(0.3f, 0.3f, 0.2f);
            gv.chargedShotCtrlVib = new FloatyTuple(0.8f, 0.8f, 0.3f);
            gv.blockCtrlVib = new FloatyTuple(0.5f, 0.5f, 0.2f);
            gv.onHitCtrlVib = new FloatyTuple(0.6f, 0.6f, 0.2f);
            gv.onHitByBallCtrlVib = new FloatyTuple(0.7f, 0.7f, 0.25f);
            gv.onHitByBombCtrlVib = new FloatyTuple(1f, 1f, 0.5f);
            gv.onHitByAnchorCtrlVib = new FloatyTuple(0.8f, 0.8f, 0.3f);
            gv.onFingerSteppedCtrlVib = new FloatyTuple(0.2f, 0.2f, 0.1f);
            gv.onFinishChargeCtrlVib = new FloatyTuple(0.4f, 0.4f, 0.15f);
            gv.whileChargedCtrlVib = new FloatyPair(0.1f, 0.1f);
            gv.whileShotBlockedCtrlVib = new FloatyPair(0.2f, 0.2f);
            gv.whileBallBlockedCtrlVib = new FloatyPair(0.3f, 0.3f);

            gv.smokeTrailForceTreshold = 500;
            gv.littleBoiData = characterStats("LittleBoi", 1f);
            gv.bigManData = characterStats("BigMan", 1.25f);

            gv.minSpawnTime = 5;
            gv.maxSpawnTime = 10;
            gv.pickupEnergyValue = 0.25f;
            gv.selectedMenuButtonColor = Color.white;
            gv.normalMenuButtonColor = new Color(0.6f, 0.6f, 0.6f, 1f);
            gv.disabledMenuButtonColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);
            gv.respawnImmortalityTime = 3;
            gv.respawnDelay = 0.2f;
            gv.respawnTime = 2;
            gv.bombPowerupFuseTime = 3;
            gv.bombPowerupExplosionForce = 1500;
            gv.bombPowerupExplosionRadius = 6;
            gv.bombPowerupSHDuration = 0.3f;
            gv.bombPowerupSHIntensity = 4;
            gv.anchorShockWaveRadius = 5;
            gv.anchorShockWaveBaseForce = 800;
            gv.footballMaxForce = 1500;
            gv.footballMaxSpeed = 25;
            gv.aButton = sprite("aButton");
            Fields.Set(gv, "_whiteBSInGameGUI", sprite("InGameGuiWhiteTeam"));
            Fields.Set(gv, "_blackBSInGameGUI", sprite("InGameGuiBlackTeam"));
            gv.respawnCloudColors = new[] { Color.red, Color.blue, Color.green, Color.yellow };
            Fields.Set(gv, "_teamWhiteGearMaterialFolderName", WHITE_GEAR_FOLDER);
            Fields.Set(gv, "_teamBlackGearMaterialFolderName", BLACK_GEAR_FOLDER);

            // ---- the match prefabs (playerPrefabs, pickupPrefabs, InGameGuiPrefab, ...) ----
            plugMatchPrefabs(gv);

            register("GlobalVariables", prefab);
        }

        /// <summary>
        /// One character's tuning (energy runs 0..2, 1 and above is supercharged; heavier characters scale force, speed and costs by weight) and
        /// its skins in Resources: Player/name/Portraits/{Win,Default,Preview}Portraits/skin and
        /// Player/name/PlayerGraphics/Materials/skin, four of each (index playerIndex - 1).
        /// </summary>
        static CharacterStats characterStats(string name, float weight)
        {
            CharacterStats stats = new CharacterStats();
            stats.characterName = name;
            stats.skinNames = (string[])SKIN_NAMES.Clone();
            stats.redTeamSkinName = RED_TEAM_SKIN;
            stats.blueTeamSkinName = BLUE_TEAM_SKIN;
            stats.deathSoundPath = "event:/Sound/PlayerSounds/" + name + "Death";
            stats.shootSoundPath = "event:/Sound/PlayerSounds/" + name + "Shoot";
            stats.statsPlaneMaterial = material(name + "StatsPlane");

            stats.shootCooldown = 0.4f * weight;
            stats.shotBaseForce = 800 * weight;
            stats.shotChargeMod = 2;
            stats.shotRange = 12;
            stats.shotSpeed = 25;
            stats.shotPushback = 100 * weight;
            stats.shotEnergyCost = 0.2f;
            stats.shotEnergyValue = 0.3f;
            stats.chargedPushbackMod = 2;
            stats.chargedShotEnergyCost = 1;
            stats.shieldMinTime = 0.2f;
            stats.energyBarDrainRate = 0.5f;
            stats.energyBarRefillRate = 0.3f;
            stats.energyBarRefillDelay = 1;
            stats.energyBarDeviationRate = 0.2f;
            stats.chargedEnergybarDeviationRate = 0.1f;
            stats.energyBarDeviationDelay = 0.5f;
            stats.minLedgeGrabEnergy = 0.1f;
            stats.chargeRegainRate = 0.5f;
            stats.jumpSpeed = 12 / weight;
            stats.firstJumpGracePeriod = 0.1f;
            stats.airspeedModifier = 0.7f;
            stats.moveAccelerationForce = 60 * weight;
            stats.maxMoveSpeed = 8 / weight;
            stats.rotationSpeed = 720;
            stats.aimRotateSpeed = 360;
            stats.stunDurationOnHit = 0.3f;

            string root = "Player/" + name;
            foreach (string skin in SKIN_NAMES)
            {
                registerSkin(root, skin);
            }
            registerSkin(root, RED_TEAM_SKIN);
            registerSkin(root, BLUE_TEAM_SKIN);
            return stats;
        }

        static void registerSkin(string root, string skin)
        {
            for (int i = 0; i < 4; i++)
            {
                string name = skin + "_" + i;
                register(root + "/Portraits/WinPortraits/" + skin, sprite(name));
                register(root + "/Portraits/DefaultPortraits/" + skin, sprite(name));
                register(root + "/Portraits/PreviewPortraits/" + skin, sprite(name));
                register(root + "/PlayerGraphics/Materials/" + skin, material(name));
            }
        }

        /// <summary>
        /// Four shoulder pads (player 1 to 4), then the helmet at index 4 (GearMaterials), named so
        /// that they sort in that order.
        /// </summary>
        static void registerGear(string folder)
        {
            string team = folder.Substring(folder.LastIndexOf('/') + 1);
            for (int i = 0; i < 4; i++)
            {
                register(folder, material(team + "_" + i + "_ShoulderPad"));
            }
            register(folder, material(team + "_4_Helmet"));
        }
    }
}
