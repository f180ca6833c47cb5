using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyUI;
using Gameplay;
using Gameplay.Gamemodes.KingOfTheHill;

namespace Player
{
    /// <summary>
    /// `show`: what the screen would show, one fact a line:
    ///   scene NAME
    ///   text OBJECT: "TEXT"        visible UI texts (active, enabled, not transparent), named by their widget
    ///   selected OBJECT            highlighted MyUI entries (the outermost of nested ones)
    ///   value OBJECT: VALUE        swipe menus, sliders and counters on screen
    ///   open OBJECT                an entered overlay (the settings)
    ///   dialog OBJECT: "QUERY"     a dialog on screen
    ///   music PATH                 music playing
    ///   volume master M sound S music U
    ///   in a match: player N at (x, y, z) lives L points P energy E; ball at (x, y, z); timer M:SS;
    ///   gamemode timer M:SS; flag at (x, y, z) taken T MATERIAL; team T score S
    ///   after it:   column N place P points P kills K hits H blocks B pickups U [ready]
    /// The closed settings overlay, and the main menu buttons while it is open, are animated off
    /// screen in the game; they are left out here.
    /// </summary>
    public static class View
    {
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("scene ").Append(EngineHost.ActiveSceneName).Append('\n');
            List<GameObject> objects = EngineHost.SceneObjects().Where(o => o != null && o.activeInHierarchy).ToList();
            HashSet<Transform> hidden = offScreen(objects);
            Func<Component, bool> onScreen = c => !isUnder(c.transform, hidden);

            HashSet<Text> shadows = new HashSet<Text>(components<TextClass>(objects).Select(t => Fields.Get<Text>(t, "markedText")));
            foreach (Text text in components<Text>(objects).Where(onScreen))
            {
                if (text.enabled && text.color.a > 0 && text.text.Length > 0 && !shadows.Contains(text))
                {
                    sb.Append("text ").Append(widgetName(text)).Append(": \"").Append(text.text).Append("\"\n");
                }
            }
            foreach (BaseUIElementClass e in components<BaseUIElementClass>(objects).Where(onScreen))
            {
                if (e.isSelected && !ancestors<BaseUIElementClass>(e.transform.parent).Any(p => p.isSelected))
                {
                    sb.Append("selected ").Append(e.name).Append('\n');
                }
            }
            foreach (BaseUIElementClass e in components<BaseUIElementClass>(objects).Where(onScreen))
            {
                string value = valueOf(e);
                if (value != null)
                {
                    sb.Append("value ").Append(e.name).Append(": ").Append(value).Append('\n');
                }
            }
            foreach (OptionsMenuClass options in components<OptionsMenuClass>(objects).Where(o => o.enabled))
            {
                sb.Append("open ").Append(options.name).Append('\n');
            }
            foreach (DialogClass dialog in components<DialogClass>(objects).Where(d => d.isDisplaying))
            {
                sb.Append("dialog ").Append(dialog.name).Append(": \"").Append(Fields.Get<TextClass>(dialog, "_queryText").textValue).Append("\"\n");
            }
            Match.Show(sb);
            foreach (string music in AudioManager.instance.playingMusic)
            {
                sb.Append("music ").Append(music).Append('\n');
            }
            sb.Append("volume master ").Append(f(AudioManager.instance.masterVolume))
              .Append(" sound ").Append(f(AudioManager.instance.soundVolume))
              .Append(" music ").Append(f(AudioManager.instance.musicVolume)).Append('\n');
            return sb.ToString();
        }

        public static bool IsMusic(string path)
        {
            return AudioManager.instance.playingMusic.Contains(path) || path.StartsWith("event:/Music");
        }

        internal static string f(float v)
        {
            return v.ToString("0.00", CultureInfo.InvariantCulture);
        }

        static IEnumerable<T> components<T>(List<GameObject> objects) where T : Component
        {
            return objects.SelectMany(o => o.GetComponents<T>());
        }

        /// <summary>The T on t and its parents, nearest first.</summary>
        static IEnumerable<T> ancestors<T>(Transform t) where T : Component
        {
            for (; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null) yield return c;
            }
        }

        static bool isUnder(Transform t, HashSet<Transform> roots)
        {
            for (; t != null; t = t.parent)
            {
                if (roots.Contains(t)) return true;
            }
            return false;
        }

        /// <summary>The closed settings overlay; the main menu buttons while it is open.</summary>
        static HashSet<Transform> offScreen(List<GameObject> objects)
        {
            HashSet<Transform> hidden = new HashSet<Transform>();
            bool optionsOpen = false;
            foreach (OptionsMenuClass options in components<OptionsMenuClass>(objects))
            {
                if (options.enabled) optionsOpen = true;
                else hidden.Add(options.transform);
            }
            if (optionsOpen)
            {
                foreach (MainMenuClass menu in components<MainMenuClass>(objects))
                {
                    hidden.Add(Fields.Get<RectTransform>(menu, "buttonHolder"));
                }
            }
            return hidden;
        }

        /// <summary>The outermost UI element holding the text, else its TextClass, else the text itself.</summary>
        static string widgetName(Text text)
        {
            BaseUIElementClass widget = ancestors<BaseUIElementClass>(text.transform).LastOrDefault();
            if (widget != null) return widget.name;
            TextClass label = ancestors<TextClass>(text.transform).FirstOrDefault();
            return label != null ? label.name : text.name;
        }

        static string valueOf(BaseUIElementClass e)
        {
            if (e is SliderClass)
            {
                return f(((SliderClass)e).currentValue);
            }
            if (e is CounterClass)
            {
                return "" + ((CounterClass)e).getValue();
            }
            SwipeMenuClass swipe = e as SwipeMenuClass;
            if (swipe != null)
            {
                BaseUIElementClass[] values = Fields.Get<BaseUIElementClass[]>(swipe, "_dataValues");
                if (swipe.currentlySelected < 0 || values == null || swipe.currentlySelected >= values.Length) return "-";
                TextButtonClass button = values[swipe.currentlySelected] as TextButtonClass;
                return button != null ? "\"" + button.TextValue + "\"" : values[swipe.currentlySelected].name;
            }
            return null;
        }
    }
}

namespace Player
{
    /// <summary>
    /// The match part of `show`: each player's place, lives, points and energy, the ball, the
    /// timer, the hill's timer and flag, and in a team game the team scores; after the match, the
    /// score screen's columns (place 0 is the winner; the numbers as their digits show them).
    /// </summary>
    static class Match
    {
        public static void Show(StringBuilder sb)
        {
            LevelClass level = LevelClass.Instance;
            if (level == null || level.gameData == null)
            {
                return;
            }
            if (!level.GUI.activeSelf)
            {
                scoreScreen(sb);
                return;
            }
            foreach (PlayerClass player in level.activePlayers)
            {
                sb.Append("player ").Append(player.playerData.playerIndex)
                  .Append(" at ").Append(position(player.transform.position))
                  .Append(" lives ").Append(player.playerGUI.livesLeft())
                  .Append(" points ").Append(player.statistics.Points)
                  .Append(" energy ").Append(View.f(player.currentEnergy))
                  .Append(player.isAlive() ? "" : " (dead)")
                  .Append(player.getAbility<ShootAbility>(BaseAbilityClass.AbilityType.SHOOT).swallowedState == ShootAbility.SwallowedState.SWALLOWED_BALL ? " (holds the ball)" : "").Append('\n');
            }
            foreach (FootBallPowerupClass ball in UnityEngine.Object.FindObjectsOfType<FootBallPowerupClass>())
            {
                sb.Append("ball at ").Append(position(ball.transform.position)).Append('\n');
            }
            TimerClass timer = Fields.Get<TimerClass>(level, "_timer");
            if (timer != null)
            {
                sb.Append("timer ").Append(clock(timer)).Append(timer.tickingUp ? " (counting up)" : "").Append('\n');
            }
            foreach (TimerClass hillTimer in level.GUI.GetComponentsInChildren<TimerClass>().Where(t => t.CompareTag("Gamemode")))
            {
                sb.Append("gamemode timer ").Append(clock(hillTimer)).Append('\n');
            }
            KingoftheHillGamemode koth = level.GameMode as KingoftheHillGamemode;
            Animator flag = koth == null ? null : Fields.Get<Animator>(koth, "_flagInstance");
            if (flag != null && flag.gameObject.activeInHierarchy)
            {
                sb.Append("flag at ").Append(position(flag.transform.position)).Append(" taken ").Append(View.f(flag.GetFloat("Taken")))
                  .Append(' ').Append(flag.GetComponentInChildren<Renderer>().sharedMaterial.name).Append('\n');
            }
            if (level.gameData.teamsEnabled)
            {
                foreach (Team team in new[] { Team.RED_TEAM, Team.BLUE_TEAM })
                {
                    sb.Append("team ").Append(team).Append(" score ").Append(level.getTeamScore(team)).Append('\n');
                }
            }
        }

        static void scoreScreen(StringBuilder sb)
        {
            foreach (ScoreScreenColumnController column in UnityEngine.Object.FindObjectsOfType<ScoreScreenColumnController>().OrderBy(c => c.name))
            {
                sb.Append("column ").Append(column.playerData.playerIndex).Append(" place ").Append(Fields.Get<int>(column, "_placement"));
                foreach (ScoreNumbers number in column.GetComponentsInChildren<ScoreNumbers>())
                {
                    string digits = string.Concat(number.GetComponentsInChildren<Image>().Where(i => i.color.a > 0 && i.sprite != null)
                        .Select(i => i.sprite.name.Substring(i.sprite.name.Length - 1)));
                    sb.Append(' ').Append(number.name.ToLowerInvariant()).Append(' ').Append(digits);
                }
                sb.Append(column.ready ? " ready" : "").Append('\n');
            }
        }

        static string position(Vector3 at)
        {
            return "(" + View.f(at.x) + ", " + View.f(at.y) + ", " + View.f(at.z) + ")";
        }

        static string clock(TimerClass timer)
        {
            int seconds = Mathf.CeilToInt(Fields.Get<float>(timer, "_value"));
            return seconds / 60 + ":" + (seconds % 60).ToString("00");
        }
    }
}
