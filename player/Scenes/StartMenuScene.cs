using UnityEngine;
using UnityEngine.UI;
using MyUI;
using Gameplay.Gamemodes;

namespace Player.Scenes
{
    /// <summary>
    /// "StartMenuScene": the main menu with its five buttons and the settings overlay.
    ///   Main Camera (MainCamera)          a quick-started match takes it over
    ///     Background Camera               layer and culling mask "Background Objects"
    ///   Menu Camera                       root of the menu; quick start destroys it
    ///     Canvas
    ///       MainMenu (MainMenuClass)
    ///         Logo, ButtonHolder (New Game, Quick Start, Level Editor, Settings, Exit),
    ///         ButtonMarker (Animator), DemoVersionNote, UnavailableDialog,
    ///         Options (OptionsMenuClass): quality, resolution, fullscreen, master/sound/music volume
    ///   Directional Light
    ///   MenuBackground (MenuBackgroundController, kept across scenes)
    ///   LevelPool                         loads the levels while the menu is open
    /// </summary>
    public static class StartMenuScene
    {
        public static void Build()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<EnableCameraDepthInForward>();
            camera.transform.position = new Vector3(0, 0, -10);
            GameObject background = new GameObject("Background Camera");
            background.transform.SetParent(camera.transform, false);
            background.layer = LayerMask.NameToLayer("Background Objects");
            background.AddComponent<Camera>().cullingMask = LayerMask.GetMask("Background Objects");

            // the menu's own root, which quick start destroys (the main camera stays for the match)
            GameObject menuCamera = new GameObject("Menu Camera");
            menuCamera.SetActive(false);
            menuCamera.AddComponent<Camera>().cullingMask = LayerMask.GetMask("UI");
            Transform canvas = Ui.Node("Canvas", menuCamera.transform).transform;
            GameObject menu = Ui.Node("MainMenu", canvas);
            Image logo = Ui.Image(menu.transform, "Logo", 0, 400);

            RectTransform buttonHolder = Ui.Node("ButtonHolder", menu.transform, -500).GetComponent<RectTransform>();
            string[] captions = { "New Game", "Quick Start", "Level Editor", "Settings", "Exit" };
            BaseButtonClass[] buttons = new BaseButtonClass[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                buttons[i] = Ui.AnimatedImageButton(buttonHolder, captions[i].Replace(" ", ""), captions[i], 0, -120 * i);
            }

            Animator marker = Ui.Animator(Ui.Node("ButtonMarker", menu.transform, -700), "NewGame", "QuickStart", "LevelEditor", "Settings", "Exit");
            GameObject demoNote = Ui.Text(menu.transform, "DemoVersionNote", "Demo version", 0, -500).gameObject;
            DialogClass unavailable = Ui.Dialog(menu.transform, "UnavailableDialog");
            OptionsMenuClass options = buildOptions(menu.transform, logo);

            MainMenuClass main = Ui.Add<MainMenuClass>(menu);
            Fields.Set(main, "_gamemode", GamemodeType.DEATHMATCH);
            Fields.Set(main, "_quickstartStartingLives", 5u);
            Fields.Set(main, "_quickstartStartingtime", 3f);
            Fields.Set(main, "_quickstartTargetScore", 10);
            Fields.Set(main, "_unavailableDialog", unavailable);
            Fields.Set(main, "_demoVersionNote", demoNote);
            Fields.Set(main, "_menuButtons", buttons);
            Fields.Set(main, "buttonHolder", buttonHolder);
            Fields.Set(main, "_buttonMarker", marker);
            Fields.Set(main, "_wrapButtons", true);
            buttons[0].registerForButtonPress(main.NEW_GAME);
            buttons[1].registerForButtonPress(main.QUICK_START);
            buttons[2].registerForButtonPress(main.LEVEL_EDITOR);
            buttons[3].registerForButtonPress(main.OPTIONS);
            buttons[4].registerForButtonPress(main.EXIT_GAME);
            menuCamera.SetActive(true);

            // found by name and destroyed when a match starts; there is no light to draw with
            new GameObject("Directional Light");

            new GameObject("MenuBackground").AddComponent<MenuBackgroundController>();
            Object.Instantiate(Resources.Load<GameObject>("World/Levels/LevelPool/LevelPool")).name = "LevelPool";
        }

        /// <summary>
        /// The settings overlay: active at load (its Start disables it), its six options its only
        /// direct children with UI elements, in up/down order.
        /// </summary>
        static OptionsMenuClass buildOptions(Transform parent, Image logo)
        {
            GameObject go = Ui.Node("Options", parent, 300);
            go.SetActive(false);
            SwipeMenuClass quality = Ui.SwipeMenu(go.transform, "GraphicsQuality", "Graphics Quality", QualitySettings.names, true, null, 0, 250);
            SwipeMenuClass resolution = Ui.SwipeMenu(go.transform, "Resolution", "Resolution", new string[0], true,
                Ui.TextButtonPrefab("ResolutionValue"), 0, 150);
            SwipeMenuClass fullScreen = Ui.SwipeMenu(go.transform, "FullScreen", "Full Screen", new[] { "Windowed", "Fullscreen" }, true, null, 0, 50);
            SliderClass master = Ui.Slider(go.transform, "MasterVolume", "Master Volume", 0.5f, 0, -50);
            SliderClass sound = Ui.Slider(go.transform, "SoundVolume", "Sound Volume", 0.5f, 0, -150);
            SliderClass music = Ui.Slider(go.transform, "MusicVolume", "Music Volume", 0.5f, 0, -250);

            OptionsMenuClass options = Ui.Add<OptionsMenuClass>(go);
            Fields.Set(options, "_graphicsQualitySettings", quality);
            Fields.Set(options, "_resolutionSettings", resolution);
            Fields.Set(options, "_fullScreenSettings", fullScreen);
            Fields.Set(options, "_masterVolumeController", master);
            Fields.Set(options, "_soundVolumeController", sound);
            Fields.Set(options, "_musicVolumeController", music);
            Fields.Set(options, "_wrapSelection", true);
            Fields.Set(options, "_gameLogo", logo);
            go.SetActive(true);
            return options;
        }
    }
}
