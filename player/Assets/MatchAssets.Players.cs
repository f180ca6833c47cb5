/*
 * Builds the two player prefabs in code. players() creates the shots, dispersal, shield and charge
 * effects once and hands the same instances to both player() calls, so both characters share them.
 * player() assembles the body, the Animator, the model parts, the spawn point, the follow UI and
 * the head popup. It then adds the abilities and PlayerClass, wiring their serialized fields by
 * name through Fields.Set, which throws MissingFieldException when a name is not declared on the
 * type or its bases.
 */
using UnityEngine;
using UnityEngine.UI;
using MyCollections;
using Player.Scenes;
using AbilityType = BaseAbilityClass.AbilityType;
using PowerupType = BasePowerupClass.PowerupType;

namespace Player
{
    /// <summary>
    /// The player prefabs (GlobalVariables.playerPrefabs: 0 littleBoi, 1 bigMan), tagged Player:
    ///   root (PlayerClass, Rigidbody in the level's plane, CapsuleCollider, Animator, the abilities:
    ///         Shoot, Jump, Suck, Charge, Taunt (TAUNT1), Taunt (TAUNT2), UsePickup)
    ///     Model (SkinnedMeshRenderer wearing the skin) > Head (the shield's joint), Helmet, ShoulderPads
    ///     ProjectileSpawnPoint (ahead of the body)
    ///     FollowUICanvas (world-space Canvas, re-rotated each frame) > FollowUI (PlayerFollowingUIController)
    ///     Popup (PopupAnimationControl): the held powerup or ball over the head
    /// The tuning values are the character's CharacterStats (GameAssets).
    /// </summary>
    public static partial class MatchAssets
    {
        static GameObject[] players()
        {
            GameObject airburst = shot("Airburst", 0.5f);
            GameObject supercharged = shot("SuperchargedAirburst", 0.8f);
            GameObject charged = shot("ChargedAirburst", 0.8f);
            GameObject dispersal = effect("AirburstDispersal", 0.3f);
            GameObject shield = suckShield();
            GameObject chargeEffect = effect("ChargeEffect", 0.5f);
            GameObject superchargeEffect = effect("SuperchargeEffect", 0.5f);
            // Order matters: index 0 is littleBoi and index 1 is bigMan, which is how
            // playerPrefabs is indexed.
            return new[]
            {
                player("littleBoi", 0.45f, 1.6f, airburst, supercharged, charged, dispersal, shield, chargeEffect, superchargeEffect),
                player("bigMan", 0.6f, 1.9f, airburst, supercharged, charged, dispersal, shield, chargeEffect, superchargeEffect),
            };
        }

        static GameObject player(string name, float radius, float height, GameObject airburst, GameObject supercharged, GameObject charged,
            GameObject dispersal, GameObject shield, GameObject chargeEffect, GameObject superchargeEffect)
        {
            GameObject go = new GameObject(name);
            go.tag = "Player";
            Rigidbody body = go.AddComponent<Rigidbody>();
            // Freezing Z keeps the player in the level's plane, and freezing rotation keeps the
            // capsule upright when it collides.
            body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = radius;
            capsule.height = height;
            // The bools are declared through Ui.Animator, and each float is set to 0 so that it
            // exists before any ability writes it.
            animator(go,
                new[] { "isCharging", "isSucking", "grounded", "falling" },
                new[] { "currentEnergy", "moveSpeed", "Aim", "Facing" });

            GameObject model = GameAssets.child(go, "Model");
            SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
            // The mesh is looked up by the prefab name, e.g. "littleBoiMesh", so the name must
            // match a registered mesh.
            skin.sharedMesh = GameAssets.mesh(name + "Mesh");
            // The head sits at 35% of the capsule height: 0.56 for littleBoi (1.6) and 0.665 for
            // bigMan (1.9).
            GameObject head = GameAssets.child(model, "Head", new Vector3(0, height * 0.35f, 0));
            MeshRenderer helmet = MatchAssets.model(head, "Helmet");
            MeshRenderer[] pads = { MatchAssets.model(model, "ShoulderPadLeft"), MatchAssets.model(model, "ShoulderPadRight") };
            // z is radius + 0.3, so shots start 0.3 outside the capsule, e.g. littleBoi (0, 0.16,
            // 0.75) and bigMan (0, 0.19, 0.9).
            GameObject spawnPoint = GameAssets.child(go, "ProjectileSpawnPoint", new Vector3(0, height * 0.1f, radius + 0.3f));

            followUI(go);
            // The popup is placed at the full capsule height, above the head joint.
            popup(go, height);

            ShootAbility shoot = Ui.Add<ShootAbility>(go);
            shoot.projectileSpawnPoint = spawnPoint;
            // These string names must match the declared field names exactly, spelling included,
            // or Fields.Set throws.
            Fields.Set(shoot, "airburstPrefab", airburst);
            Fields.Set(shoot, "superChargedPrefab", supercharged);
            Fields.Set(shoot, "chargedPrefab", charged);
            Fields.Set(shoot, "dispesalPrefab", dispersal);
            Ui.Add<JumpAbility>(go);
            SuckAbility suck = Ui.Add<SuckAbility>(go);
            suck.suckPrefab = shield;
            // The shield needs the head as its joint, the same Head object created above.
            suck._headJoint = head;
            ChargeAbility charge = Ui.Add<ChargeAbility>(go);
            Fields.Set(charge, "chargeEffectPrefab", chargeEffect);
            Fields.Set(charge, "superchargeEffectPrefab", superchargeEffect);
            Fields.Set(charge, "chargeSoundPath", "event:/Sound/PlayerSounds/PlayerCharge");
            // Two TauntAbility components share this object, distinguished only by button, ability
            // type and animator trigger.
            taunt(go, MyInput.Action.TAUNT1, AbilityType.TAUNT1, "triggerTaunt1");
            taunt(go, MyInput.Action.TAUNT2, AbilityType.TAUNT2, "triggerTaunt2");
            Ui.Add<UsePickupAbility>(go);

            PlayerClass player = Ui.Add<PlayerClass>(go);
            Fields.Set(player, "_skinRenderers", new Renderer[] { skin });
            Fields.Set(player, "_helmet", helmet);
            // A MeshRenderer[] that the field accepts is stored as is; otherwise Fields.Set copies
            // the items into an array of the field's element type.
            Fields.Set(player, "_shoulderPads", pads);
            return go;
        }

        /// <summary>
        /// Configures one taunt by setting its private fields rather than through a constructor or
        /// an inspector.
        /// </summary>
        static void taunt(GameObject go, MyInput.Action button, AbilityType type, string trigger)
        {
            TauntAbility taunt = Ui.Add<TauntAbility>(go);
            Fields.Set(taunt, "_button", button);
            Fields.Set(taunt, "_abilityType", type);
            Fields.Set(taunt, "_triggerName", trigger);
        }

        /// <summary>
        /// The aim ring: energy fills the arrows, the pips show the jumps left; the arrow's holder
        /// is what shakes, the canvas is what turns to the camera.
        /// </summary>
        static void followUI(GameObject player)
        {
            GameObject canvas = Ui.Node("FollowUICanvas", player.transform);
            canvas.AddComponent<Canvas>();
            GameObject go = Ui.Node("FollowUI", canvas.transform);
            Image background = Ui.Image(go.transform, "Background");
            // Background and charged arrow start at fillAmount 0, i.e. empty, until the controller
            // fills them.
            background.fillAmount = 0;
            GameObject arrowHolder = Ui.Node("NormalArrowHolder", go.transform);
            Image normalArrow = Ui.Image(arrowHolder.transform, "NormalArrow");
            Image chargedArrow = Ui.Image(go.transform, "ChargedArrow");
            chargedArrow.fillAmount = 0;
            Image upperPip = Ui.Image(go.transform, "UpperPip", -1.2f, 0.2f);
            Image lowerPip = Ui.Image(go.transform, "LowerPip", -1.2f, -0.2f);
            PlayerFollowingUIController follow = Ui.Add<PlayerFollowingUIController>(go);
            // The controller receives every image by reference, so renaming or dropping one of
            // them breaks its lookup.
            Fields.Set(follow, "_lineWidth", 0.02f);
            Fields.Set(follow, "_background", background);
            Fields.Set(follow, "_normalArrow", normalArrow);
            Fields.Set(follow, "_chargedArrow", chargedArrow);
            Fields.Set(follow, "_upperPip", upperPip);
            Fields.Set(follow, "_lowerPip", lowerPip);
        }

        /// <summary>What the player holds, over its head: the ball, or a bomb or an anchor.</summary>
        static void popup(GameObject player, float height)
        {
            GameObject go = GameAssets.child(player, "Popup", new Vector3(0, height, 0));
            GameObject ball = GameAssets.child(go, "NootballPopup");
            model(ball, "NootballPopupModel");
            Animator ballAnimator = Ui.Animator(ball, "hasNootball");
            // Adding a type here adds its popup child and its pair, named from the enum's text,
            // e.g. "BOMBPopup" and "BOMBPopupModel".
            PowerupType[] types = { PowerupType.BOMB, PowerupType.ANCHOR };
            // pairs is sized from types, so each index i pairs types[i] with the animator of the
            // child built for it.
            PowerupAnimatorPair[] pairs = new PowerupAnimatorPair[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                GameObject item = GameAssets.child(go, types[i] + "Popup");
                model(item, types[i] + "PopupModel");
                pairs[i] = new PowerupAnimatorPair();
                pairs[i].first = types[i];
                // Each item's animator declares an InInventory parameter, and the ball's declares
                // hasNootball.
                pairs[i].second = Ui.Animator(item, "InInventory");
            }
            PopupAnimationControl control = Ui.Add<PopupAnimationControl>(go);
            Fields.Set(control, "_nootballAni", ballAnimator);
            Fields.Set(control, "_animators", pairs);
        }

        /// <summary>
        /// A player shot: a trigger on a kinematic body (PropulsionClass flies it), its particles,
        /// and the AirburstClass with the effect of two charged shots meeting.
        /// </summary>
        static GameObject shot(string name, float radius)
        {
            GameObject go = new GameObject(name);
            SphereCollider trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = radius;
            Rigidbody body = go.AddComponent<Rigidbody>();
            // Kinematic with no gravity, so physics never moves the shot; only its own code does.
            body.isKinematic = true;
            body.useGravity = false;
            go.AddComponent<ParticleSystem>().duration = 0.3f;
            AirburstClass airburst = Ui.Add<AirburstClass>(go);
            // Each call builds its own SuperchargeCollision effect, so the three shots do not
            // share one.
            Fields.Set(airburst, "_onSuperchargecollisionEffectPrefab", effect("SuperchargeCollision", 1f));
            return go;
        }

        /// <summary>The block's shield: a trigger tagged Shield at its root (SuckAbility adds the body).</summary>
        static GameObject suckShield()
        {
            // A single shield prefab is built and shared by both players' SuckAbility.
            GameObject go = new GameObject("SuckShield");
            go.tag = "Shield";
            SphereCollider trigger = go.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            // The trigger radius of 1 is larger than either capsule radius (0.45 or 0.6).
            trigger.radius = 1f;
            model(go, "ShieldModel");
            return go;
        }
    }
}
