using UnityEngine;
using UnityEngine.UI;
using MyUI;
using MyUI.CardScrollSelect;

namespace Player.Scenes
{
    /// <summary>
    /// "GameSetupScene": New Game leads through four menus to a match. GameSetupClass runs its
    /// child menus in hierarchy order, the order their data needs.
    ///   Main Camera (MainCamera, CameraController, Rigidbody, EnableCameraDepthInForward)
    ///     Background Camera                 layer and culling mask "Background Objects"
    ///   Directional Light, EventSystem      StartGame destroys both
    ///   LevelPool                           loads the levels while the first menu is open
    ///   GameSetup (GameSetupClass)          made before its menus, so it starts first
    ///     MenuBackdrop (MenyRenderQue)
    ///     GamemodeAndSettings               mode buttons, preview, description; Teams, Lives, Time, Points
    ///     LevelSelect                       LoadLevel (LoadLevelClass): rows of level previews
    ///     CharacterSelect                   instantiates the stage: four slots, spawns and floor
    ///     ControllerLayout                  controls and tips pictures (CardScrollSelectClass)
    ///     PressToContinue
    /// </summary>
    public static class GameSetupScene
    {
        /// <summary>Where the previews drop from: slot i's spawn, above the floor.</summary>
        static readonly float[] SLOT_X = { -6, -2, 2, 6 };

        // the scene's prefabs, made on its first load after a start of the player
        static GameObject _stage, _levelPreview;

        public static void Build()
        {
            buildCamera();
            new GameObject("Directional Light");
            new GameObject("EventSystem");
            // in the scene, so the levels are loaded by the time the level menu opens
            Object.Instantiate(Resources.Load<GameObject>("World/Levels/LevelPool/LevelPool")).name = "LevelPool";

            GameObject root = Ui.Node("GameSetup", null);
            GameSetupClass setup = Ui.Add<GameSetupClass>(root);
            GameObject backdrop = new GameObject("MenuBackdrop");
            backdrop.transform.SetParent(root.transform, false);
            MeshRenderer backdropRenderer = backdrop.AddComponent<MeshRenderer>();
            backdropRenderer.sharedMaterial = new Material("MenuBackdrop");
            MenyRenderQue que = backdrop.AddComponent<MenyRenderQue>();
            que.MenuMat = backdropRenderer.sharedMaterial;
            que.queNum = 1000;      // drawn first, behind the stage and the menus

            Fields.Set(setup, "_gamemodeSettingsMenu", buildGamemodeAndSettings(root.transform));
            Fields.Set(setup, "_levelMenu", buildLevelSelect(root.transform));
            Fields.Set(setup, "_characterMenu", buildCharacterSelect(root.transform));
            Fields.Set(setup, "_controllerLayoutMenu", buildControllerLayout(root.transform));
            Fields.Set(setup, "_pressToContinueObj", Ui.Text(root.transform, "PressToContinue", "Press A to continue", 0, -450).gameObject);
        }

        static void buildCamera()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 5, -20);
            camera.AddComponent<Camera>();
            camera.AddComponent<Rigidbody>().useGravity = false;
            Ui.Animator(camera).SetFloat("Screenshake", 0);
            CameraController controller = Ui.Add<CameraController>(camera);
            Fields.Set(controller, "_targetPosition", camera.transform.position);
            Fields.Set(controller, "_fPointPadding", 4f);
            Fields.Set(controller, "_levelInsidePadding", 2f);
            Fields.Set(controller, "_levelOutsidePadding", 6f);
            Fields.Set(controller, "_maxSpeed", 20f);
            Fields.Set(controller, "_accelerationForce", 100f);
            camera.AddComponent<EnableCameraDepthInForward>();
            GameObject background = new GameObject("Background Camera");
            background.transform.SetParent(camera.transform, false);
            background.layer = LayerMask.NameToLayer("Background Objects");
            background.AddComponent<Camera>().cullingMask = LayerMask.GetMask("Background Objects");
        }

        /// <summary>
        /// The mode list (GamemodeType order) with its preview and description; the settings,
        /// stepped with up/down: team selector, lives, time (minutes) and points limit.
        /// </summary>
        static GamemodeAndSettingsSetupClass buildGamemodeAndSettings(Transform parent)
        {
            GameObject go = Ui.Node("GamemodeAndSettings", parent);
            go.SetActive(false);
            TextButtonClass[] modes =
            {
                Ui.TextButton(go.transform, "Deathmatch", "Deathmatch", -600, 200),
                Ui.TextButton(go.transform, "KingOfTheHill", "King of the Hill", -600, 100),
                Ui.TextButton(go.transform, "Nootball", "Nootball", -600, 0),
            };
            Image preview = Ui.Image(go.transform, "GamemodePreview", 300, 200);
            TextClass description = Ui.Label(go.transform, "GamemodeDescription", "", 300, -100);

            Transform settings = Ui.Node("Settings", go.transform, 0, -200).transform;
            SwipeMenuClass teams = Ui.SwipeMenu(settings, "Teams", "Team Play", new[] { "Teams", "Free-for-all" }, true, null, 0, 0);
            // its values are shown by setValues when a mode's settings open; till then hidden
            Transform values = Fields.Get<RectTransform>(teams, "_dataValuesParent");
            for (int i = 0; i < values.childCount; i++)
            {
                values.GetChild(i).gameObject.SetActive(false);
            }
            CounterClass lives = digitCounter(settings, "Lives", "Lives", 5, 0, -80);
            CounterClass time = Ui.Counter(settings, "Time", "Time (minutes)", 3, 0, 99, 0, -160);
            CounterClass points = digitCounter(settings, "Points", "Points limit", 10, 0, -240);

            GamemodeAndSettingsSetupClass menu = Ui.Add<GamemodeAndSettingsSetupClass>(go);
            Fields.Set(menu, "_gamemodePreview", preview);
            Fields.Set(menu, "_gamemodeDescription", description);
            Fields.Set(menu, "_gamemodeButtons", modes);
            Fields.Set(menu, "_settingsCounters", new BaseUIElementClass[] { teams, lives, time, points });
            Fields.Set(menu, "_teamSelector", teams);
            Fields.Set(menu, "_lifeCounter", lives);
            Fields.Set(menu, "_timecounter", time);
            Fields.Set(menu, "_pointsCounter", points);
            Fields.Set(menu, "_ani", Ui.Animator(go, "KOTHChosen", "DMChosen", "NBChosen"));
            Fields.Set(menu, "_wrapGamemodeSelection", true);
            Fields.Set(menu, "_wrapSettingSelection", true);
            modes[0].registerForButtonPress(menu.onDeathMatchGamemodeButtonPressed);
            modes[1].registerForButtonPress(menu.onKOTHGamemodeButtonPressed);
            modes[2].registerForButtonPress(menu.onNBGamemodeButtonPressed);
            go.SetActive(true);
            return menu;
        }

        /// <summary>CounterClass showing its value in two digit images (NumberHolderClass).</summary>
        static CounterClass digitCounter(Transform parent, string name, string caption, int startingValue, int lowerBound, float y)
        {
            // the digits first: their Awake loads the digit sprites the counter's Awake shows
            GameObject value = Ui.Node("Value", null, 200);
            value.SetActive(false);
            NumberHolderClass holder = Ui.Add<NumberHolderClass>(value);
            Fields.Set(holder, "_imageHolders", new[] { Ui.Image(value.transform, "Tens", -30), Ui.Image(value.transform, "Ones", 30) });
            Fields.Set(holder, "_ani", Ui.Animator(value, "Highlighted", "Normal"));
            value.SetActive(true);
            return Ui.Counter(parent, name, caption, startingValue, lowerBound, 99, 0, y, holder);
        }

        /// <summary>
        /// The level picker: rows of previews (three a row, two rows shown), the large preview and
        /// info of the highlighted level, and the delete prompt and dialog for custom levels.
        /// </summary>
        static LevelSelectSetupClass buildLevelSelect(Transform parent)
        {
            GameObject go = Ui.Node("LevelSelect", parent);
            go.SetActive(false);
            GameObject loader = Ui.Node("LoadLevel", go.transform);
            loader.SetActive(false);
            Transform rows = Ui.Node("Rows", loader.transform, -400).transform;
            Image largePreview = Ui.Image(loader.transform, "LargePreview", 400, 150);
            TextClass levelInfo = Ui.Label(loader.transform, "LevelInfo", "", 400, -150);
            Image deletePrompt = Ui.Image(loader.transform, "DeleteLevelPrompt", 400, -300);
            DialogClass deleteDialog = Ui.Dialog(loader.transform, "DeleteLevelDialog");
            // not Ui.Add: the controllers array is not serialized (null until Enter)
            LoadLevelClass loadLevel = loader.AddComponent<LoadLevelClass>();
            Fields.Set(loadLevel, "_previewPrefab", _levelPreview != null ? _levelPreview : (_levelPreview = Ui.LevelPreviewPrefab("Preview", -80)));
            Fields.Set(loadLevel, "_columnsCount", 3);
            Fields.Set(loadLevel, "_rowCount", 2);
            Fields.Set(loadLevel, "_rowParent", rows);
            Fields.Set(loadLevel, "_deleteWarningPrompt", deleteDialog);
            Fields.Set(loadLevel, "_deleteLevelPrompt", deletePrompt);
            Fields.Set(loadLevel, "_DLPDisabledColor", new Color(1, 1, 1, 0.3f));
            Fields.Set(loadLevel, "_largePreview", largePreview);
            Fields.Set(loadLevel, "_levelInfo", levelInfo);
            loader.SetActive(true);

            LevelSelectSetupClass menu = Ui.Add<LevelSelectSetupClass>(go);
            Fields.Set(menu, "_loadLevel", loadLevel);
            Fields.Get<LoadLevelEvent>(loadLevel, "_onLoad").AddListener(menu.OnLoadLevelReturn);
            go.SetActive(true);
            return menu;
        }

        static CharacterSelectionSetupClass buildCharacterSelect(Transform parent)
        {
            GameObject go = Ui.Node("CharacterSelect", parent);
            go.SetActive(false);
            CharacterSelectionSetupClass menu = Ui.Add<CharacterSelectionSetupClass>(go);
            Fields.Set(menu, "_notEnoughSpawnMat", new Material("NotEnoughSpawns"));
            Fields.Set(menu, "_pressToJoinMat", new Material("PressToJoin"));
            Fields.Set(menu, "_cameraOffset", new Vector3(0, 5, -22));
            Fields.Set(menu, "_characterSelectPrefab", stage());
            go.SetActive(true);
            return menu;
        }

        /// <summary>
        /// The character select stage (a prefab): four slots, then four spawn blocks above the
        /// floor (slot i pairs with spawn i, in hierarchy order), then the floor blocks the
        /// previews drop onto.
        /// </summary>
        static GameObject stage()
        {
            if (_stage != null)
            {
                return _stage;
            }
            using (EngineHost.BuildingAssets())
            {
                _stage = new GameObject("CharacterSelectStage");
                Material normal = new Material("SlotNormal"), white = new Material("SlotTeamWhite"), black = new Material("SlotTeamBlack");
                Material toLock = new Material("PressToLock"), toUnlock = new Material("PressToUnlock");
                for (int i = 0; i < SLOT_X.Length; i++)
                {
                    GameObject slotObject = new GameObject("Slot" + (i + 1));
                    slotObject.transform.SetParent(_stage.transform, false);
                    slotObject.transform.localPosition = new Vector3(SLOT_X[i], 0, 2);
                    CharacterSelectSlotClass slot = Ui.Add<CharacterSelectSlotClass>(slotObject);
                    Fields.Set(slot, "_normalBackground", normal);
                    Fields.Set(slot, "_teamWhiteBackground", white);
                    Fields.Set(slot, "_teamBlackBackground", black);
                    Fields.Set(slot, "_pressToLockMat", toLock);
                    Fields.Set(slot, "_pressToUnlockMat", toUnlock);
                    Fields.Set(slot, "_statsPlane", plane(slotObject, "StatsPlane", new Vector3(0, 6, 0)));
                    Fields.Set(slot, "_backgroundPlane", plane(slotObject, "BackgroundPlane", new Vector3(0, 4, 1)));
                    Fields.Set(slot, "_lockPrompt", plane(slotObject, "LockPrompt", new Vector3(0, -1, -2)));
                    Fields.Set(slot, "_characterRotationSpeed", 5f);
                }
                for (int i = 0; i < SLOT_X.Length; i++)
                {
                    block("SpawnPoint", new Vector3(SLOT_X[i] / 2, 3, 0));
                }
                for (int x = -4; x <= 4; x++)
                {
                    block("BaseBlock", new Vector3(x, 0, 0));
                }
                return _stage;
            }
        }

        static MeshRenderer plane(GameObject parent, string name, Vector3 localPosition)
        {
            return GameAssets.child(parent, name, localPosition).AddComponent<MeshRenderer>();
        }

        /// <summary>A copy of a block prefab on the stage, at a block index.</summary>
        static void block(string prefab, Vector3 index)
        {
            GameObject go = Object.Instantiate(Resources.Load<GameObject>("World/Blocks/Prefabs/" + prefab));
            go.transform.SetParent(_stage.transform, false);
            go.transform.localPosition = Vector3.Scale(index, GameAssets.BLOCK_SIZE);
            go.GetComponent<BaseBlockClass>().indexInLevel = index;
        }

        /// <summary>
        /// The controls and the tips pictures as sprite cards; X switches them (the Animator's
        /// Switch). The cards are made at the cards' Start, so the images faded in and out are the
        /// backdrop and the start text.
        /// </summary>
        static ControllerLayoutSetupClass buildControllerLayout(Transform parent)
        {
            GameObject go = Ui.Node("ControllerLayout", parent);
            go.SetActive(false);
            Image backdrop = Ui.Image(go.transform, "Backdrop");
            GameObject cards = Ui.Node("ControlsAndTips", go.transform, 0, 100);
            Fields.Set(Ui.Add<CardScrollSelectClass>(cards), "_sprites", new[] { GameAssets.sprite("ControllerLayout"), GameAssets.sprite("Tips") });
            Animator switcher = cards.AddComponent<Animator>();
            Image startText = Ui.Image(go.transform, "StartText", 0, -400);
            Ui.Text(startText.transform, "Caption", "Press A to start");

            ControllerLayoutSetupClass menu = Ui.Add<ControllerLayoutSetupClass>(go);
            Fields.Set(menu, "_images", new[] { backdrop });
            menu.startText = startText;
            Fields.Set(menu, "_controllerAndTipsAnimator", switcher);
            go.SetActive(true);
            return menu;
        }
    }
}
