/*
 * Builds the in-game GUI prefab and the post-game screen prefab entirely in code, as trees of UI
 * nodes made by the Ui helpers. inGameGui and postGameScreen each make a canvas root at the screen
 * middle and hand its transform to smaller builders (player panels, team scores, timers, pause
 * menu, score columns). Each builder creates its children first and then wires them into the
 * game's components, setting public fields directly and private ones through Fields.Set by field
 * name. numberHolder is the shared digit display used by the HUD panels, the team scores and the
 * post-game totals. digitSprites reads the digit sprites from Resources, so the number sprites
 * must already be registered when inGameGui runs.
 */
using UnityEngine;
using UnityEngine.UI;
using MyUI;
using Player.Scenes;

namespace Player
{
    /// <summary>
    /// The in-game GUI (GlobalVariables.InGameGuiPrefab), a screen-space canvas whose positions are
    /// pixels (its root sits at the screen middle):
    ///   InGameGui (Canvas, GuiSpacingScript)
    ///     GoalAnimation (Animator Goal/SelfGoal, tagged gamemodeUtility; ahead of the pause menu's
    ///                    tagged button, which has an Animator too)
    ///     PlayerGui1..4 (InGameGuiController, UIElementPlayerProximityFader)
    ///     TeamScore > RedTeam > RedFrame > RedTeamScoreCounter, BlueTeam > .. > BlueTeamScoreCounter
    ///     RoundTimer (TimerClass, Animator TenSec), GamemodeTimer (TimerClass tagged Gamemode)
    ///     CountDown (CountDownClass), Gameover (GameoverControllerClass)
    ///     OSArrows (OSArrowController) > ArrowHolder0..4 > Arrow (tagged OSTrackingArrow)
    ///     PauseMenu (PauseMenuClass) > ButtonHolder (Resume, Restart, Controls, RespawnBall, Exit),
    ///                  ControlLayout, RestartDialog
    ///     ControllerDisconnect (ControllerDisconnectController) > DisconnectDialog
    /// and the post-game screen (GlobalVariables.postGameScreenPrefab).
    /// </summary>
    public static partial class MatchAssets
    {
        /// <summary>
        /// Half of a 1920 by 1080 screen. Every child offset below is a pixel distance from this
        /// centre, so (0, 480) is 60 pixels below the top edge.
        /// </summary>
        static readonly Vector3 SCREEN_MIDDLE = new Vector3(960, 540, 0);

        static GameObject inGameGui()
        {
            GameObject root = Ui.Node("InGameGui", null);
            root.transform.position = SCREEN_MIDDLE;
            root.AddComponent<Canvas>();
            // Loaded once here and handed to both timers, so the round and gamemode clocks share
            // one sprite array.
            Sprite[] digits = digitSprites();

            GameObject goal = Ui.Node("GoalAnimation", root.transform, 0, 250);
            goal.tag = "gamemodeUtility";
            animator(goal, null, null);
            Ui.Image(goal.transform, "GoalImage");

            for (int i = 0; i < 4; i++)
            {
                // Panel x positions trace as -720, -240, 240 and 720 for i = 0..3: four panels 480
                // pixels apart and centred on the screen. index is 1-based to match the names
                // PlayerGui1..4.
                playerPanel(root.transform, i + 1, -720 + 480 * i);
            }
            teamScore(root.transform);

            // The round timer sits at y 480, with the gamemode timer 100 pixels below it. Only the
            // round timer gets an Animator.
            TimerClass roundTimer = timer(root.transform, "RoundTimer", 0, 480, digits);
            animator(roundTimer.gameObject, null, null);
            TimerClass gamemodeTimer = timer(root.transform, "GamemodeTimer", 0, 380, digits);
            // The tag is the only difference between this timer and the round timer built by the
            // same helper.
            gamemodeTimer.gameObject.tag = "Gamemode";

            GameObject countDown = Ui.Node("CountDown", root.transform);
            Image counterImage = Ui.Image(countDown.transform, "Counter");
            // Alpha 0 keeps the countdown image invisible in the prefab until its colour is
            // changed.
            counterImage.color = new Color(1, 1, 1, 0);
            // The private field is named by string, so the text must match the field name in
            // CountDownClass exactly.
            Fields.Set(Ui.Add<CountDownClass>(countDown), "_counterImage", counterImage);

            GameObject gameover = Ui.Node("Gameover", root.transform);
            Image lastSeconds = Ui.Image(gameover.transform, "LastSeconds");
            Image game = Ui.Image(gameover.transform, "Game");
            Ui.Text(game.transform, "GameText", "GAME!");
            GameoverControllerClass gameoverController = Ui.Add<GameoverControllerClass>(gameover);
            // The LastSeconds image fills the controller's _countDown field, and the Game image
            // carries the "GAME!" text.
            Fields.Set(gameoverController, "_countDown", lastSeconds);
            Fields.Set(gameoverController, "_game", game);
            Fields.Set(gameoverController, "_countSound", "event:/Sound/InterfaceSounds/GameoverCount");
            Fields.Set(gameoverController, "_gameSound", "event:/Sound/InterfaceSounds/Gameover");
            // The gameover controller is tied to the round timer rather than the gamemode timer,
            // so roundTimer must be built before this point.
            Fields.Set(gameoverController, "_timer", roundTimer);
            Fields.Set(gameoverController, "_displayTime", 3f);

            // slots 0..3 follow the players, slot 4 the hill or the ball
            GameObject arrows = Ui.Node("OSArrows", root.transform);
            // The array length fixes the number of tracking slots. Each Image sits in its own
            // holder, and the tag is set on the Image, not on the holder.
            Image[] arrowImages = new Image[5];
            for (int i = 0; i < arrowImages.Length; i++)
            {
                GameObject holder = Ui.Node("ArrowHolder" + i, arrows.transform);
                arrowImages[i] = Ui.Image(holder.transform, "Arrow");
                arrowImages[i].gameObject.tag = "OSTrackingArrow";
            }
            Fields.Set(Ui.Add<OSArrowController>(arrows), "_arrows", arrowImages);

            // The pause menu is built after the HUD pieces so it is a later sibling. Unity UI
            // draws later siblings on top, so the menu covers them.
            pauseMenu(root.transform);

            GameObject disconnect = Ui.Node("ControllerDisconnect", root.transform);
            DialogClass disconnectDialog = Ui.Dialog(disconnect.transform, "DisconnectDialog");
            Fields.Set(Ui.Add<ControllerDisconnectController>(disconnect), "_dialog", disconnectDialog);

            Ui.Add<GuiSpacingScript>(root);
            return root;
        }

        /// <summary>
        /// One player's HUD panel: the join prompt, and what shows while a player has it (the
        /// background, portrait or held pickup, energy and supercharge bars under an Animator,
        /// the supercharge text under another, points, and lives whose holder hides at 0 lives).
        /// </summary>
        static void playerPanel(Transform parent, int index, float x)
        {
            // y -440 is 100 pixels above the bottom edge of the 1080-pixel screen.
            GameObject panel = Ui.Node("PlayerGui" + index, parent, x, -440);
            GameObject joinPrompt = Ui.Text(panel.transform, "JoinPrompt", "Press A to join").gameObject;
            GameObject occupied = Ui.Node("Occupied", panel.transform);
            Image background = Ui.Image(occupied.transform, "Background");
            // The portrait and the pickup picture share one spot. The pickup picture starts
            // disabled, so the portrait is what shows at first.
            Image portrait = Ui.Image(occupied.transform, "Portrait", -150, 0);
            Image pickupPic = Ui.Image(occupied.transform, "PickupPic", -150, 0);
            pickupPic.enabled = false;

            GameObject bars = Ui.Node("EnergyBars", occupied.transform, 30, -40);
            // The bars and the supercharge text sit under separate holders, and each holder gets
            // its own Animator built with isSupercharged.
            Ui.Animator(bars, "isSupercharged");
            Image energyBar = Ui.Image(bars.transform, "AirnergyBar");
            Image superchargeBar = Ui.Image(bars.transform, "SuperchargeBar");
            // The supercharge bar starts empty, while the energy bar keeps the Image default fill.
            superchargeBar.fillAmount = 0;
            GameObject chargeTextHolder = Ui.Node("ChargeTextHolder", occupied.transform, 30, 40);
            Ui.Animator(chargeTextHolder, "isSupercharged");
            GameObject chargeText = Ui.Text(chargeTextHolder.transform, "ChargeText", "SUPERCHARGED!").gameObject;
            // The text object starts inactive, so "SUPERCHARGED!" is hidden until something
            // activates it.
            chargeText.SetActive(false);

            // Three point digits land at x 30 plus offsets -30, 0 and 30.
            NumberHolderClass points = numberHolder(occupied.transform, "PointCounter", 3, 30, 0);
            GameObject lives = Ui.Node("Lives", occupied.transform, 160, 0);
            // The life counter has two digits, at -15 and 15 inside the Lives holder at x 160. The
            // separate holder lets the whole lives display be hidden without touching the counter.
            NumberHolderClass lifeCounter = numberHolder(lives.transform, "LifeCounter", 2, 0, 0);

            InGameGuiController gui = Ui.Add<InGameGuiController>(panel);
            Fields.Set(gui, "_joinPrompt", joinPrompt);
            Fields.Set(gui, "_showWhenOccuppied", occupied);
            Fields.Set(gui, "_background", background);
            // These three are public fields on InGameGuiController, so they are assigned directly.
            // The rest are private and go through Fields.Set with the component's own spelling.
            gui.airnergyBar = energyBar;
            gui.superchargeBar = superchargeBar;
            gui.chargeText = chargeText;
            Fields.Set(gui, "_pointCounter", points);
            Fields.Set(gui, "_lifeCounter", lifeCounter);
            Fields.Set(gui, "pickupPic", pickupPic);
            Fields.Set(gui, "charPortrait", portrait);

            UIElementPlayerProximityFader fader = Ui.Add<UIElementPlayerProximityFader>(panel);
            // The same fader values are used for the team score panel, so both HUD areas fade
            // alike.
            Fields.Set(fader, "_minimumOpacity", 0.3f);
            Fields.Set(fader, "_distanceTreshold", 0.15f);
        }

        /// <summary>
        /// The team scores; the red counter's great-grandparent is the panel hidden without teams.
        /// </summary>
        static void teamScore(Transform parent)
        {
            GameObject panel = Ui.Node("TeamScore", parent, 0, 400);
            string[] teams = { "Red", "Blue" };
            for (int i = 0; i < teams.Length; i++)
            {
                // The Red team sits at x -150 and Blue at 150, 300 pixels apart around the panel
                // centre.
                GameObject team = Ui.Node(teams[i] + "Team", panel.transform, -150 + 300 * i, 0);
                GameObject frame = Ui.Node(teams[i] + "Frame", team.transform);
                NumberHolderClass counter = numberHolder(frame.transform, teams[i] + "TeamScoreCounter", 3, 0, 0);
                // Each counter's tag equals its object name. The chain runs counter > Frame > Team
                // > TeamScore, which is how the red counter reaches the panel three levels up.
                counter.gameObject.tag = teams[i] + "TeamScoreCounter";
            }
            UIElementPlayerProximityFader fader = Ui.Add<UIElementPlayerProximityFader>(panel);
            Fields.Set(fader, "_minimumOpacity", 0.3f);
            Fields.Set(fader, "_distanceTreshold", 0.15f);
        }

        /// <summary>
        /// A number shown as digit images, right-aligned, with the Animator its highlight and score
        /// shake drive.
        /// </summary>
        static NumberHolderClass numberHolder(Transform parent, string name, int digitCount, float x, float y)
        {
            GameObject go = Ui.Node(name, parent, x, y);
            Image[] digits = new Image[digitCount];
            for (int i = 0; i < digitCount; i++)
            {
                // Digit offsets are 30 * i - 15 * (digitCount - 1). For 3 digits that gives -30, 0
                // and 30; for 2 digits it gives -15 and 15, so the images centre on the holder.
                digits[i] = Ui.Image(go.transform, "Digit" + i, 30 * i - 15 * (digitCount - 1));
            }
            NumberHolderClass holder = Ui.Add<NumberHolderClass>(go);
            Fields.Set(holder, "_imageHolders", digits);
            // The Animator returned by the helper is stored as the holder's _ani, built with the
            // states Highlighted and Normal.
            Fields.Set(holder, "_ani", animator(go, new[] { "Highlighted", "Normal" }, null));
            return holder;
        }

        /// <summary>
        /// A clock: two digit images for minutes and two for seconds under parents without an
        /// Image of their own.
        /// </summary>
        static TimerClass timer(Transform parent, string name, float x, float y, Sprite[] digits)
        {
            GameObject go = Ui.Node(name, parent, x, y);
            // Minutes sit at -60 and seconds at +60, each with Tens at -15 and Ones at 15, so the
            // four digits end up at x -75, -45, 45 and 75.
            RectTransform minutes = Ui.Node("Minutes", go.transform, -60).GetComponent<RectTransform>();
            Ui.Image(minutes, "Tens", -15);
            Ui.Image(minutes, "Ones", 15);
            RectTransform seconds = Ui.Node("Seconds", go.transform, 60).GetComponent<RectTransform>();
            Ui.Image(seconds, "Tens", -15);
            Ui.Image(seconds, "Ones", 15);
            // TimerClass is given the two parents rather than the digit images. Both parents
            // therefore hold children with the same names, Tens and Ones.
            TimerClass timer = Ui.Add<TimerClass>(go);
            Fields.Set(timer, "numbers", digits);
            Fields.Set(timer, "minutesParent", minutes);
            Fields.Set(timer, "secondsParent", seconds);
            return timer;
        }

        /// <summary>The digit sprites every number display shows (GameAssets registers them).</summary>
        static Sprite[] digitSprites()
        {
            Sprite[] digits = new Sprite[10];
            for (int n = 0; n < digits.Length; n++)
            {
                // Index n loads the sprite registered as number_n, so digits[n] shows digit n.
                digits[n] = Resources.Load<Sprite>("uiNumbers/2DSprite/number_" + n);
            }
            return digits;
        }

        /// <summary>
        /// The pause menu, active in the prefab (its Start hides it): the buttons in menu order
        /// under the button holder, the Respawn ball one tagged gamemodeUtility (Nootball only).
        /// </summary>
        static void pauseMenu(Transform parent)
        {
            GameObject go = Ui.Node("PauseMenu", parent);
            RectTransform buttonHolder = Ui.Node("ButtonHolder", go.transform).GetComponent<RectTransform>();
            string[] captions = { "Resume", "Restart", "Controls", "Respawn Ball", "Exit" };
            BaseButtonClass[] buttons = new BaseButtonClass[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                // Spaces are stripped for object names ("Respawn Ball" becomes RespawnBall). The y
                // values trace as 200, 100, 0, -100 and -200, so buttons run top to bottom in
                // caption order.
                buttons[i] = Ui.AnimatedImageButton(buttonHolder, captions[i].Replace(" ", ""), captions[i], 0, 200 - 100 * i);
            }
            // Index 3 is Respawn Ball only because of its place in captions. Reordering captions
            // means changing this index and the handler indices below.
            buttons[3].gameObject.tag = "gamemodeUtility";

            GameObject controlLayout = Ui.Node("ControlLayout", go.transform);
            Ui.Text(controlLayout.transform, "ControlLayoutText", "Controls (X: switch, A/B: back)");
            Animator tips = animator(controlLayout, null, null);
            // The Animator is created before the layout is deactivated, and the layout stays
            // hidden in the prefab.
            controlLayout.SetActive(false);
            DialogClass restartDialog = Ui.Dialog(go.transform, "RestartDialog");

            PauseMenuClass menu = Ui.Add<PauseMenuClass>(go);
            Fields.Set(menu, "_controlLayoutObj", controlLayout);
            Fields.Set(menu, "_pauseSnapPath", "snapshot:/Pause");
            menu.buttonHolder = buttonHolder;
            Fields.Set(menu, "_wrapButtonSelection", true);
            Fields.Set(menu, "_controllerAndTipsAnimator", tips);
            Fields.Set(menu, "_restartConfirmationDialog", restartDialog);
            // Handlers are bound by array position, one per caption, in the same order as
            // captions.
            buttons[0].registerForButtonPress(menu.ResumeGame);
            buttons[1].registerForButtonPress(menu.RestartGame);
            buttons[2].registerForButtonPress(menu.viewControlScheme);
            buttons[3].registerForButtonPress(menu.RespawnBall);
            buttons[4].registerForButtonPress(menu.ExitGame);
        }

        // ---------------------------------------------------------------------------------------
        // post-game screen

        /// <summary>
        ///   PostGameScreen (Canvas)
        ///     PostGameMenu (PostGameMenuClass)
        ///       WhiteWin, WhiteLoose, BlackWin, BlackLoose (inactive panels) > Frame > team total
        ///       Column1..4 (ScoreScreenColumnController, Animator trigger0..3)
        ///       Rematch, MainMenu (buttons, left to right)
        /// </summary>
        static GameObject postGameScreen()
        {
            GameObject root = Ui.Node("PostGameScreen", null);
            root.transform.position = SCREEN_MIDDLE;
            root.AddComponent<Canvas>();
            GameObject menu = Ui.Node("PostGameMenu", root.transform);

            // The white results sit at x -600 and the black results at 600. Each win panel
            // overlaps its lose panel, and all four start inactive.
            NumberHolderClass whiteWin = teamResult(menu.transform, "WhiteWin", -600);
            NumberHolderClass whiteLoose = teamResult(menu.transform, "WhiteLoose", -600);
            NumberHolderClass blackWin = teamResult(menu.transform, "BlackWin", 600);
            NumberHolderClass blackLoose = teamResult(menu.transform, "BlackLoose", 600);

            for (int i = 0; i < 4; i++)
            {
                // The columns sit at x -540, -180, 180 and 540: 360 pixels apart and centred.
                scoreColumn(menu.transform, i + 1, -540 + 360 * i);
            }

            // The two buttons sit 460 pixels below centre at x -200 and 200, matching the
            // left-to-right order.
            BaseButtonClass rematch = Ui.AnimatedImageButton(menu.transform, "Rematch", "Rematch", -200, -460);
            BaseButtonClass mainMenu = Ui.AnimatedImageButton(menu.transform, "MainMenu", "Main Menu", 200, -460);

            PostGameMenuClass postGame = Ui.Add<PostGameMenuClass>(menu);
            // The bar sprites are fresh placeholders made by GameAssets.sprite, not loaded from
            // Resources.
            Fields.Set(postGame, "goldenBar", GameAssets.sprite("GoldenBar"));
            Fields.Set(postGame, "whiteBar", GameAssets.sprite("WhiteBar"));
            Fields.Set(postGame, "blackBar", GameAssets.sprite("BlackBar"));
            Fields.Set(postGame, "_whiteWin", whiteWin);
            Fields.Set(postGame, "_whiteLoose", whiteLoose);
            Fields.Set(postGame, "_blackWin", blackWin);
            Fields.Set(postGame, "_blackLoose", blackLoose);
            Fields.Set(postGame, "wrapButtons", true);
            // Only these two buttons get handlers. The menu's own wrapping is switched on through
            // its private wrapButtons field.
            rematch.registerForButtonPress(postGame.OnRematchButtonPress);
            mainMenu.registerForButtonPress(postGame.OnMainMenuButtonPress);
            return root;
        }

        /// <summary>A team's total on a panel that starts hidden: panel > Frame > number.</summary>
        static NumberHolderClass teamResult(Transform parent, string name, float x)
        {
            GameObject panel = Ui.Node(name, parent, x, 300);
            // The caption is chosen by the name: WhiteWin and BlackWin give "WINS", and WhiteLoose
            // and BlackLoose give "LOSES".
            Ui.Text(panel.transform, name + "Text", name.Contains("Win") ? "WINS" : "LOSES");
            GameObject frame = Ui.Node("Frame", panel.transform);
            // The total is a three-digit holder placed 60 pixels below the frame's centre.
            NumberHolderClass total = numberHolder(frame.transform, name + "Total", 3, 0, -60);
            // The panel is deactivated only after its children exist, so the returned holder is
            // already built while hidden.
            panel.SetActive(false);
            return total;
        }

        /// <summary>
        /// One player's score column: bars, portraits, ready marks, the five front numbers
        /// (points, kills, hits, blocks, pickups) and the inactive nine-number stats side.
        /// </summary>
        static void scoreColumn(Transform parent, int index, float x)
        {
            GameObject go = Ui.Node("Column" + index, parent, x, 0);
            animator(go, null, null);
            Image bar = Ui.Image(go.transform, "Bar");
            Image statsBar = Ui.Image(go.transform, "StatsBar");
            // The win and lose portraits share one spot, as do the ready text and the
            // press-to-ready prompt 300 pixels lower.
            Image winPortrait = Ui.Image(go.transform, "WinPortrait", 0, 200);
            Image loosePortrait = Ui.Image(go.transform, "LoosePortrait", 0, 200);
            Image readyText = Ui.Image(go.transform, "ReadyText", 0, -300);
            Image press2Ready = Ui.Image(go.transform, "Press2Ready", 0, -300);

            string[] front = { "Points", "Kills", "Hits", "Blocks", "Pickups" };
            for (int i = 0; i < front.Length; i++)
            {
                // Front rows trace as y 50, -10, -70, -130 and -190, 60 pixels apart.
                scoreNumbers(go.transform, front[i], 50 - 60 * i);
            }
            RectTransform stats = Ui.Node("Stats", go.transform).GetComponent<RectTransform>();
            string[] back = { "Hits", "ChargedHits", "Misses", "Accuracy", "LedgeGrabs", "LongestAirTime", "PickupsUsed", "DoubleJumps", "FingerStomps" };
            for (int i = 0; i < back.Length; i++)
            {
                // The nine stats rows run from y 150 down to -250 in steps of 50, under a Stats
                // node that is then deactivated.
                scoreNumbers(stats, back[i], 150 - 50 * i);
            }
            stats.gameObject.SetActive(false);

            // The controller receives the stats node as a whole through statsColumn, not the
            // individual ScoreNumbers made above.
            ScoreScreenColumnController column = Ui.Add<ScoreScreenColumnController>(go);
            Fields.Set(column, "bar", bar);
            Fields.Set(column, "statsBar", statsBar);
            Fields.Set(column, "characterWinPortrait", winPortrait);
            Fields.Set(column, "characterLoosePortrait", loosePortrait);
            Fields.Set(column, "statsColumn", stats);
            Fields.Set(column, "readyText", readyText);
            Fields.Set(column, "Press2Ready", press2Ready);
        }

        /// <summary>A three-digit number: a child "Counter" (no Image itself) holding the digits.</summary>
        static ScoreNumbers scoreNumbers(Transform parent, string name, float y)
        {
            GameObject go = Ui.Node(name, parent, 0, y);
            Transform counter = Ui.Node("Counter", go.transform).transform;
            // The three digits sit at -30, 0 and 30 under the Counter child, which the
            // ScoreNumbers component on the parent sits above.
            Ui.Image(counter, "Hundreds", -30);
            Ui.Image(counter, "Tens", 0);
            Ui.Image(counter, "Ones", 30);
            return Ui.Add<ScoreNumbers>(go);
        }
    }
}
