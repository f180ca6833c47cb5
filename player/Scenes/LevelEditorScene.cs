/*
 * Builds the level editor scene in code. It makes the scene's shared prefabs first, then the
 * cameras, the level pool and a UI canvas holding the HUD, menus, block editor and dialogs. Last
 * comes the LevelEditor object, which receives references to all of them. Each widget builder
 * creates its GameObject inactive, sets its components' private fields through Fields.Set, and
 * only then activates it, so Awake runs with the references already in place. Builders return
 * their main component so Build can cross-wire them, for example the load menu's event to the
 * editor menu and the screenshot capturer to the save menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using MyUI;
using LevelEditor;
using LevelEditor.Menu;
using LevelEditor.Menu.BlockEditing;
using LevelEditor.Menu.BlockEditing.Internal;
using Button = MyInput.Button;

namespace Player.Scenes
{
    /// <summary>
    /// "LevelEditorScene": the level editor with its menus.
    ///   Main Camera (MainCamera; CameraController, DepthOfField, EnableCameraDepthInForward)
    ///     Background Camera               layer and culling mask "Background Objects"
    ///     Screenshot Camera (ScreenCaptureClass)   the main camera's view without the UI
    ///   LevelPool                         the level pool prefab, so that levels load while editing
    ///   Canvas
    ///     Hud (LevelEditorClass._ui)      block type display and hints
    ///     Menus
    ///       EditorMenu (LevelEditorMenuClass): MenuBackground (MenuRenderQue),
    ///         ButtonHolder (Resume, New level, Save level, Load level, Exit)
    ///       SaveMenu (LevelEditorSaveMenuClass): NameField, Save, Back
    ///       LoadMenu (LoadLevelClass): Rows, LargePreview, LevelInfo, DeletePrompt
    ///     BlockEditor (MainBlockEditorClass): ButtonHolder (Apply, Cancel),
    ///       ShootyEditor, SpawnEditor, SpringyEditor, GoalEditor
    ///     Dialogs                         menu prompt, spawn point, Nootball and delete dialogs
    ///   LevelEditor (LevelEditorClass)
    /// LT and RT change the environment (LevelEditorClass._previousEnvironment, _nextEnvironment).
    /// </summary>
    public static class LevelEditorScene
    {
        // prefab assets the scene points at, made once per start (EngineHost.Reset destroys them)
        static GameObject _markerPrefab;
        /// <summary>
        /// Handed to the load menu as its _previewPrefab and cloned there for each grid cell.
        /// </summary>
        static GameObject _previewPrefab;
        /// <summary>
        /// Passed to every swipe menu in the block editor as the prefab for its entries.
        /// </summary>
        static GameObject _valuePrefab;

        public static void Build()
        {
            // This must run before anything below, because buildLoadMenu, buildBlockEditor and the
            // LevelEditorClass wiring read the static prefab fields it fills.
            makePrefabs();

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            Camera mainCamera = camera.AddComponent<Camera>();
            Ui.Add<CameraController>(camera);
            camera.AddComponent<DepthOfField>();
            camera.AddComponent<EnableCameraDepthInForward>();
            // Placed on the "Background Objects" layer and set to draw only that layer, matching
            // the camera set up in the game setup scene.
            GameObject background = new GameObject("Background Camera");
            background.transform.SetParent(camera.transform, false);
            background.layer = LayerMask.NameToLayer("Background Objects");
            background.AddComponent<Camera>().cullingMask = LayerMask.GetMask("Background Objects");
            GameObject screenshot = new GameObject("Screenshot Camera");
            screenshot.transform.SetParent(camera.transform, false);
            // The mask is every layer except "UI". The canvas below is put on the UI layer, so
            // captures show the level without the HUD or menus.
            screenshot.AddComponent<Camera>().cullingMask = ~LayerMask.GetMask("UI");
            ScreenCaptureClass screenshotter = screenshot.AddComponent<ScreenCaptureClass>();
            // The field of view is copied once, at build time, so the capture frames the same view
            // as the main camera did then.
            screenshot.GetComponent<Camera>().fieldOfView = mainCamera.fieldOfView;

            // The clone is renamed so it loses Unity's "(Clone)" suffix and keeps the plain name
            // "LevelPool".
            Object.Instantiate(Resources.Load<GameObject>("World/Levels/LevelPool/LevelPool")).name = "LevelPool";

            Transform canvas = Ui.Node("Canvas", null).transform;
            canvas.gameObject.AddComponent<Canvas>();
            canvas.gameObject.layer = LayerMask.NameToLayer("UI");

            GameObject hud = Ui.Node("Hud", canvas);
            Image blockType = Ui.Image(hud.transform, "BlockType", -800, 450);
            string[] hints = { "LB/RB: block type", "A: place  B: remove", "X: block settings  Y: new look", "LT/RT: environment",
                "D-pad: turn, zoom", "START: menu" };
            for (int i = 0; i < hints.Length; i++)
            {
                // Hints go down the top right in steps of 50: hint 1 at y 450 and hint 6 at y 200.
                Ui.Text(hud.transform, "Hint" + (i + 1), hints[i], 700, 450 - 50 * i);
            }

            Transform menus = Ui.Node("Menus", canvas).transform;
            // The three menus are built as siblings under Menus. Only their main components come
            // back, for the wiring below.
            LevelEditorMenuClass menu = buildMenu(menus);
            // The save menu gets the screenshot camera's capturer, so saving can take a picture
            // without the UI.
            LevelEditorSaveMenuClass saveMenu = buildSaveMenu(menus, screenshotter);
            LoadLevelClass load = buildLoadMenu(menus);
            // the scene-wired load event (a dynamic LevelClass listener in the inspector)
            Fields.Get<LoadLevelEvent>(load, "_onLoad").AddListener(menu.OnLoadLevelReturn);
            // The block editor hangs off the canvas directly, not under Menus.
            MainBlockEditorClass blockEditor = buildBlockEditor(canvas);

            // dialogs are not children of the screens that open them, which may hide themselves
            Transform dialogs = Ui.Node("Dialogs", canvas).transform;
            // The dialogs are attached only here, after their owners were activated inside their
            // builders. Each owner's field is filled after its Awake has already run.
            Fields.Set(menu, "_menuPrompt", Ui.Dialog(dialogs, "MenuPrompt"));
            Fields.Set(saveMenu, "_spawnPointDialog", Ui.Dialog(dialogs, "SpawnPointDialog"));
            Fields.Set(saveMenu, "_illegalNootballLevelDialog", Ui.Dialog(dialogs, "NootballDialog"));
            // The load menu's builder leaves this field unset; it is filled only here.
            Fields.Set(load, "_deleteWarningPrompt", Ui.Dialog(dialogs, "DeleteDialog"));

            GameObject editorObject = new GameObject("LevelEditor");
            LevelEditorClass editor = Ui.Add<LevelEditorClass>(editorObject);
            // The right and left triggers step forward and back through environments, as the scene
            // summary lists.
            Fields.Set(editor, "_nextEnvironment", Button.RT);
            Fields.Set(editor, "_previousEnvironment", Button.LT);
            // Loaded from Resources as a LevelClass component, not as a bare GameObject.
            Fields.Set(editor, "emptyLevelPrefab", Resources.Load<LevelClass>("World/Levels/EmptyLevel"));
            Fields.Set(editor, "menu", menu);
            Fields.Set(editor, "_blockTypeDisplayer", blockType);
            // The whole Hud node is handed over, not single elements, so the editor can treat the
            // HUD as one object.
            Fields.Set(editor, "_ui", hud);
            Fields.Set(editor, "_placeMarkerPrefab", _markerPrefab);
            Fields.Set(editor, "_blockEditor", blockEditor);
            // The maximum and minimum frustum widths are both 24 blocks.
            Fields.Set(editor, "_frustumBlockWidth", 24);
            Fields.Set(editor, "_frustumMinBlockWidth", 24);
        }

        /// <summary>
        /// The pause menu: its backdrop and its five buttons, top to bottom, wired to the menu.
        /// </summary>
        static LevelEditorMenuClass buildMenu(Transform parent)
        {
            GameObject go = Ui.Node("EditorMenu", parent);
            // The object stays inactive while components are added and wired. Activating it at the
            // end wakes them with their fields already set.
            go.SetActive(false);
            GameObject backdrop = new GameObject("MenuBackground");
            backdrop.transform.SetParent(go.transform, false);
            // The backdrop gets an empty mesh. Its material is shared between the renderer and
            // MenuRenderQue, so the queue value applies to the material actually drawn.
            backdrop.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            Material backdropMaterial = new Material("MenuBackground");
            backdrop.AddComponent<MeshRenderer>().sharedMaterial = backdropMaterial;
            MenuRenderQue renderQue = Ui.Add<MenuRenderQue>(backdrop);
            renderQue.MenuMat = backdropMaterial;
            // Queue 3000 for this menu's backdrop; the game setup backdrop uses 1000.
            renderQue.queNum = 3000;

            GameObject holder = Ui.Node("ButtonHolder", go.transform);
            string[] captions = { "Resume", "New level", "Save level", "Load level", "Exit" };
            TextButtonClass[] buttons = new TextButtonClass[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                // Object names drop the spaces ("New level" becomes "Newlevel"). Buttons go from y
                // 200 down to y -200 in steps of 100.
                buttons[i] = Ui.TextButton(holder.transform, captions[i].Replace(" ", ""), captions[i], 0, 200 - 100 * i);
            }
            // The menu is added only after its buttons exist under ButtonHolder, which it receives
            // as buttonHolder.
            LevelEditorMenuClass menu = Ui.Add<LevelEditorMenuClass>(go);
            Fields.Set(menu, "buttonHolder", holder);
            Fields.Set(menu, "wrapButtons", true);
            // Handlers are bound by index into captions, so reordering the captions means
            // reordering these five lines too.
            buttons[0].registerForButtonPress(menu.OnResumeButtonPressed);
            buttons[1].registerForButtonPress(menu.OnNewLevelButtonPressed);
            buttons[2].registerForButtonPress(menu.OnSaveLevelButtonPressed);
            buttons[3].registerForButtonPress(menu.OnLoadLevelButtonPressed);
            buttons[4].registerForButtonPress(menu.OnExitButtonPressed);
            go.SetActive(true);
            return menu;
        }

        /// <summary>
        /// The save menu; its UI elements are its direct children, the name field first.
        /// </summary>
        static LevelEditorSaveMenuClass buildSaveMenu(Transform parent, ScreenCaptureClass screenshotter)
        {
            GameObject go = Ui.Node("SaveMenu", parent);
            go.SetActive(false);
            // The returned field is not kept. The save menu is handed no reference to it here, and
            // creating it first keeps it the first child.
            TextField(go.transform, "NameField", "Level name", 0, 100);
            TextButtonClass save = Ui.TextButton(go.transform, "Save", "Save", -150, -100);
            TextButtonClass back = Ui.TextButton(go.transform, "Back", "Back", 150, -100);
            LevelEditorSaveMenuClass saveMenu = Ui.Add<LevelEditorSaveMenuClass>(go);
            Fields.Set(saveMenu, "_screenshotter", screenshotter);
            // Save and Back sit side by side at x -150 and 150 and are bound to the save menu's
            // handlers.
            save.registerForButtonPress(saveMenu.OnSaveButtonPressed);
            back.registerForButtonPress(saveMenu.OnBackButtonPressed);
            go.SetActive(true);
            return saveMenu;
        }

        /// <summary>
        /// The load menu: a grid of 4 x 2 previews under Rows, the selected level's large preview
        /// and info, and the delete hint (greyed out for standard levels).
        /// </summary>
        static LoadLevelClass buildLoadMenu(Transform parent)
        {
            GameObject go = Ui.Node("LoadMenu", parent);
            go.SetActive(false);
            // Rows is centred at y 100. The RectTransform is passed as _rowParent, which the
            // grid's previews go under.
            RectTransform rows = Ui.Node("Rows", go.transform, 0, 100).GetComponent<RectTransform>();
            Image largePreview = Ui.Image(go.transform, "LargePreview", 600, 100);
            TextClass levelInfo = Ui.Label(go.transform, "LevelInfo", "", 600, -200);
            Image deletePrompt = Ui.Image(go.transform, "DeletePrompt", -600, -400);
            // The caption names both keys bound just below, Y for delete and X for a random level,
            // so it must change with them.
            Ui.Text(deletePrompt.transform, "Caption", "Y: delete level  X: random level");
            LoadLevelClass load = Ui.Add<LoadLevelClass>(go);
            Fields.Set(load, "_previewPrefab", _previewPrefab);
            // Four columns by two rows, so eight previews per page; the game setup picker uses
            // three by two.
            Fields.Set(load, "_columnsCount", 4);
            Fields.Set(load, "_rowCount", 2);
            Fields.Set(load, "_rowParent", rows);
            Fields.Set(load, "_deleteLevelButton", Button.Y);
            Fields.Set(load, "_randomLevelButton", Button.X);
            Fields.Set(load, "_deleteLevelPrompt", deletePrompt);
            // The delete prompt is drawn with alpha 0.3 when it is disabled.
            Fields.Set(load, "_DLPDisabledColor", new Color(1, 1, 1, 0.3f));
            Fields.Set(load, "_largePreview", largePreview);
            Fields.Set(load, "_levelInfo", levelInfo);
            go.SetActive(true);
            return load;
        }

        /// <summary>
        /// The block editor: Apply and Cancel, then one editor per block kind, each with its UI
        /// elements as direct children laid out in a column (neighbours come from positions).
        /// </summary>
        static MainBlockEditorClass buildBlockEditor(Transform parent)
        {
            GameObject go = Ui.Node("BlockEditor", parent);
            go.SetActive(false);
            // Apply and Cancel go in their own holder, which is passed to the main editor as
            // _mainBlockEditorButtonHolder.
            RectTransform holder = Ui.Node("ButtonHolder", go.transform).GetComponent<RectTransform>();
            TextButtonClass apply = Ui.TextButton(holder, "Apply", "Apply", -100, -450);
            TextButtonClass cancel = Ui.TextButton(holder, "Cancel", "Cancel", 100, -450);

            // shooty block: direction, power, range, cooldown, trigger range, movement or timed
            GameObject shootyObject = Ui.Node("ShootyEditor", go.transform);
            // Like every sub-editor here, it stays inactive until its fields are set and its
            // buttons registered.
            shootyObject.SetActive(false);
            // The four direction buttons sit in a row at y 200, x from -150 to 150. Each is bound
            // to the matching On handler below.
            ImageButtonClass up = ImageButton(shootyObject.transform, "Up", -150, 200);
            ImageButtonClass right = ImageButton(shootyObject.transform, "Right", -50, 200);
            ImageButtonClass down = ImageButton(shootyObject.transform, "Down", 50, 200);
            ImageButtonClass left = ImageButton(shootyObject.transform, "Left", 150, 200);
            // Counter arguments are start value, lower bound, upper bound, x and y. Power starts
            // at 3 within 1 to 10, and cooldown and trigger range may go down to 0.
            CounterClass power = Ui.Counter(shootyObject.transform, "Power", "Power", 3, 1, 10, 0, 100);
            CounterClass range = Ui.Counter(shootyObject.transform, "Range", "Range", 5, 1, 10, 0, 0);
            CounterClass cooldown = Ui.Counter(shootyObject.transform, "Cooldown", "Cooldown", 2, 0, 10, 0, -100);
            CounterClass triggerRange = Ui.Counter(shootyObject.transform, "TriggerRange", "Trigger range", 2, 0, 10, 0, -200);
            // An empty string array: no entries are given here, and any entries use _valuePrefab.
            SwipeMenuClass triggerType = Ui.SwipeMenu(shootyObject.transform, "TriggerType", "Shoots on", new string[0], true, _valuePrefab, 0, -300);
            ShootyBlockEditorClass shooty = Ui.Add<ShootyBlockEditorClass>(shootyObject);
            Fields.Set(shooty, "_triggerTypeSettings", triggerType);
            Fields.Set(shooty, "_powerCounter", power);
            Fields.Set(shooty, "_rangeCounter", range);
            Fields.Set(shooty, "_cooldownCounter", cooldown);
            Fields.Set(shooty, "_triggerRangeCounter", triggerRange);
            // These multipliers are stored alongside the counters' values. Shooty uses 200 for
            // force and 2 for both ranges, and springy below uses 50.
            Fields.Set(shooty, "_forceMultiplier", 200f);
            Fields.Set(shooty, "_rangeMultiplier", 2f);
            Fields.Set(shooty, "_triggerRangeMultiplier", 2f);
            up.registerForButtonPress(shooty.OnUp);
            right.registerForButtonPress(shooty.OnRight);
            down.registerForButtonPress(shooty.OnDown);
            left.registerForButtonPress(shooty.OnLeft);
            shootyObject.SetActive(true);

            GameObject spawnObject = Ui.Node("SpawnEditor", go.transform);
            spawnObject.SetActive(false);
            SwipeMenuClass spawnTeam = Ui.SwipeMenu(spawnObject.transform, "Team", "Team", new string[0], true, _valuePrefab, 0, 0);
            // The spawn editor has a single team selector and no counters.
            Fields.Set(Ui.Add<SpawnBlockEditorClass>(spawnObject), "_teamSelector", spawnTeam);
            spawnObject.SetActive(true);

            GameObject springyObject = Ui.Node("SpringyEditor", go.transform);
            springyObject.SetActive(false);
            CounterClass force = Ui.Counter(springyObject.transform, "Force", "Force", 5, 1, 10, 0, 100);
            // The movement constraint selector starts with no entries, like the other swipe menus
            // here.
            SwipeMenuClass constraints = Ui.SwipeMenu(springyObject.transform, "Constraints", "Movement", new string[0], true, _valuePrefab, 0, 0);
            SpringyBlockEditorClass springy = Ui.Add<SpringyBlockEditorClass>(springyObject);
            Fields.Set(springy, "_forceCounter", force);
            Fields.Set(springy, "_constraintsMenu", constraints);
            Fields.Set(springy, "_forceMultiplier", 50f);
            springyObject.SetActive(true);

            GameObject goalObject = Ui.Node("GoalEditor", go.transform);
            goalObject.SetActive(false);
            SwipeMenuClass goalTeam = Ui.SwipeMenu(goalObject.transform, "Team", "Team", new string[0], true, _valuePrefab, 0, 0);
            // The Nootball goal editor is wired like the spawn editor, with a single team
            // selector.
            Fields.Set(Ui.Add<NBGoalBlockEditorClass>(goalObject), "_teamSelector", goalTeam);
            goalObject.SetActive(true);

            // The main editor is added last, after all four sub-editors exist and have been
            // activated as its children.
            MainBlockEditorClass blockEditor = Ui.Add<MainBlockEditorClass>(go);
            Fields.Set(blockEditor, "_mainBlockEditorButtonHolder", holder);
            apply.registerForButtonPress(blockEditor.OnApplyButtonPressed);
            cancel.registerForButtonPress(blockEditor.OnCancelButtonPressed);
            go.SetActive(true);
            return blockEditor;
        }

        // ---------------------------------------------------------------------------------------
        // widgets Ui does not build

        /// <summary>ImageButtonClass: its image (a child) and a caption, white when selected.</summary>
        public static ImageButtonClass ImageButton(Transform parent, string name, float x = 0, float y = 0)
        {
            // Public so other scene builders can reuse it. It follows the same pattern: built
            // inactive, wired, then activated.
            GameObject go = Ui.Node(name, parent, x, y);
            go.SetActive(false);
            Ui.Image(go.transform, "Image");
            Ui.Text(go.transform, "Caption", name);
            ImageButtonClass button = Ui.Add<ImageButtonClass>(go);
            Fields.Set(button, "_selectedColor", Color.white);
            // Deselected buttons use an opaque grey at 60% of white.
            Fields.Set(button, "_deSelectedColor", new Color(0.6f, 0.6f, 0.6f, 1f));
            go.SetActive(true);
            return button;
        }

        /// <summary>
        /// TextFieldClass: two backgrounds (selected shows while typing), a caption button and the
        /// typed text.
        /// </summary>
        public static TextFieldClass TextField(Transform parent, string name, string caption, float x = 0, float y = 0)
        {
            GameObject go = Ui.Node(name, parent, x, y);
            go.SetActive(false);
            Image selected = Ui.Image(go.transform, "SelectedBackground");
            Image normal = Ui.Image(go.transform, "NormalBackground");
            // The caption is itself a TextButtonClass at x -300, left of the typed text at x 100.
            TextButtonClass captionButton = Ui.TextButton(go.transform, "Caption", caption, -300);
            TextClass input = Ui.Label(go.transform, "Input", "", 100);
            // Added after both backgrounds exist, since it receives them by field.
            TextFieldClass field = Ui.Add<TextFieldClass>(go);
            Fields.Set(field, "_selectedBackground", selected);
            Fields.Set(field, "_normalBackground", normal);
            Fields.Set(field, "_selectText", captionButton);
            Fields.Set(field, "_inputField", input);
            go.SetActive(true);
            return field;
        }

        // ---------------------------------------------------------------------------------------
        // prefabs

        static void makePrefabs()
        {
            // The one null check guards all three prefabs, because they are always made together.
            // A destroyed Unity object compares equal to null, so after EngineHost.Reset this
            // check fails and everything is rebuilt.
            if (_markerPrefab != null)
            {
                return;
            }
            // Only the marker is built inside the BuildingAssets scope. The preview and value
            // prefabs come from Ui helpers outside it.
            using (EngineHost.BuildingAssets())
            {
                _markerPrefab = new GameObject("PlaceMarker");
                // markerPart parents each part under _markerPrefab, so that field must be assigned
                // just before.
                GameObject red = markerPart("RedMarker", "MarkerRed");
                GameObject green = markerPart("GreenMarker", "MarkerGreen");
                LevelEditorMarkerClass marker = Ui.Add<LevelEditorMarkerClass>(_markerPrefab);
                Fields.Set(marker, "_redMarker", red);
                Fields.Set(marker, "_greenMarker", green);
            }
            // The editor's preview prefab is named "Screenshot" and sits at offset -100.
            _previewPrefab = Ui.LevelPreviewPrefab("Screenshot", -100);
            _valuePrefab = Ui.TextButtonPrefab("Value");
        }

        static GameObject markerPart(string name, string material)
        {
            // Each part is a child of the marker prefab with a new empty mesh and a new material
            // with the given name. The GameObject is returned so the marker can switch the parts.
            return GameAssets.meshChild(_markerPrefab, name, new Mesh(), new Material(material)).gameObject;
        }
    }
}
