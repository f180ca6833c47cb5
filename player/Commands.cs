using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using XInputDotNetPure;
using FMOD.Studio;
using Button = MyInput.Button;

namespace Player
{
    /// <summary>
    /// The typed commands (DESIGN.md, "The player"). Input timing: every input command changes the
    /// device and then runs frames, so that the game has seen it when the command returns:
    ///   key / pad (a tap)       down, one frame, up, one frame (the press and the release are both seen)
    ///   keydown / keyup / padhold / padrelease / stick / rstick / connect / disconnect / type
    ///                           the change, then one frame
    ///   wait SECONDS            SECONDS * 60 frames
    /// Commands that run frames print the sounds and music started meanwhile, a scene change and a
    /// quit request, as the screen and speakers would show them.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The help command returns this text, and the unknown-command error points to it.
        /// </summary>
        public const string Help =
            "key KEY | keydown KEY | keyup KEY        tap / hold / release a key (KeyCode name, e.g. Return, UpArrow, Escape)\n" +
            "type TEXT                                type characters (text fields)\n" +
            "pad N BUTTON | padhold N BUTTON | padrelease N BUTTON\n" +
            "                                         tap / hold / release a button of pad N (1-4): A B X Y START BACK LB RB LT RT\n" +
            "                                         LSTICK_UP.. RSTICK_.. DPAD_UP/DOWN/LEFT/RIGHT LSTICK_PRESS RSTICK_PRESS\n" +
            "stick N X Y | rstick N X Y               set pad N's left / right stick (-1..1)\n" +
            "connect N | disconnect N                 plug pad N in / out\n" +
            "wait SECONDS                             run the game for that long\n" +
            "show                                     what the screen shows\n" +
            "quit                                     end the program";

        // What each pad holds on its sticks and triggers, since the XInput stand-in sets them as pairs.
        static Vector2[] _left = new Vector2[4];
        static Vector2[] _right = new Vector2[4];
        static float[] _leftTrigger = new float[4];
        static float[] _rightTrigger = new float[4];
        /// <summary>
        /// Sound instances already reported: newSounds adds to this set, so a sound still playing
        /// during later commands is printed only once, until Reset clears it.
        /// </summary>
        static HashSet<EventInstance> _heard = new HashSet<EventInstance>();

        /// <summary>Forgets the pads' held state and the sounds heard (a new start).</summary>
        public static void Reset()
        {
            _left = new Vector2[4];
            _right = new Vector2[4];
            _leftTrigger = new float[4];
            _rightTrigger = new float[4];
            _heard.Clear();
        }

        public static string Execute(string line)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs
            // of spaces, so "  pad  1 A " gives the three words pad, 1 and A.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank line, or one whose first word starts with #, returns an empty report and
            // runs no frames.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return "";
            }
            try
            {
                // Only the command word is lowercased; the arguments keep their case. The raw line
                // is passed as well so that type can keep the text's own spacing.
                return run(words[0].ToLowerInvariant(), words, line);
            }
            catch (CommandException e)
            {
                // Only CommandException is turned into a message; any other exception reaches the
                // caller.
                return "error: " + e.Message + "\n";
            }
        }

        static string run(string command, string[] words, string line)
        {
            switch (command)
            {
                case "key":
                    EngineHost.TapKey(key(words));
                    // the key's IMGUI event too (its character comes with `type`), e.g. Return or Backspace in a text field
                    EngineHost.QueueKeyEvent(key(words), '\0');
                    return frames(2);
                case "keydown":
                    EngineHost.SetKey(key(words), true);
                    EngineHost.QueueKeyEvent(key(words), '\0');
                    return frames(1);
                // Releasing a key queues no IMGUI event; only a press does, so a text field sees
                // one key event for each key or keydown.
                case "keyup":
                    EngineHost.SetKey(key(words), false);
                    return frames(1);
                case "type":
                    string text = line.TrimStart();
                    // Takes what follows "type ", spacing included: "type hello world" types
                    // "hello world", while a bare "type" or "type " types nothing.
                    text = text.Length > 4 ? text.Substring(5) : "";
                    EngineHost.TypeText(text);
                    return frames(1);
                case "pad":
                {
                    // The pad command needs exactly three words, as in "pad 1 A". The count is
                    // checked before the button is parsed, so words[2] is always there when it is
                    // read.
                    int pad = padNumber(words, 3);
                    Button b = button(words[2]);
                    setButton(pad, b, true);
                    // The report of the press frame is kept and joined to the report of the
                    // release frame, so sounds started in either frame appear.
                    string pressed = frames(1);
                    setButton(pad, b, false);
                    return pressed + frames(1);
                }
                case "padhold":
                    setButton(padNumber(words, 3), button(words[2]), true);
                    return frames(1);
                case "padrelease":
                    setButton(padNumber(words, 3), button(words[2]), false);
                    return frames(1);
                case "stick":
                case "rstick":
                {
                    // A stick command needs four words, and each axis must be within -1..1. The
                    // new value replaces both axes set by earlier direction presses, and
                    // sendSticks resends both sticks so the other stick keeps its held value.
                    int pad = padNumber(words, 4);
                    Vector2 v = new Vector2(number(words[2], -1, 1), number(words[3], -1, 1));
                    plugIn(pad);
                    if (command == "stick")
                    {
                        _left[pad - 1] = v;
                    }
                    else
                    {
                        _right[pad - 1] = v;
                    }
                    sendSticks(pad);
                    return frames(1);
                }
                case "connect":
                    GamePad.SetConnected(padNumber(words, 2) - 1, true);
                    return frames(1);
                case "disconnect":
                    GamePad.SetConnected(padNumber(words, 2) - 1, false);
                    return frames(1);
                case "wait":
                    if (words.Length != 2) throw new CommandException("usage: wait SECONDS");
                    // Seconds may be anything from 0 up to float.MaxValue; the value goes to
                    // EngineHost.Run as given.
                    return Run(() => EngineHost.Run(number(words[1], 0, float.MaxValue)));
                case "show":
                    return View.Show();
                case "quit":
                    // as Application.Quit: OnApplicationQuit is sent, and the player ends
                    return Run(Application.Quit);
                case "help":
                    return Help + "\n";
                default:
                    throw new CommandException("unknown command '" + words[0] + "' (help lists the commands)");
            }
        }

        static string frames(int count)
        {
            return Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    EngineHost.Step();
                }
            });
        }

        /// <summary>Runs frames and tells what they started: sounds, music, a scene, a quit.</summary>
        public static string Run(System.Action frames)
        {
            // The scene and quit flag are read before the frames, so only changes made during them
            // are reported; a quit requested earlier is not repeated.
            string scene = EngineHost.ActiveSceneName;
            bool quit = EngineHost.QuitRequested;
            frames();
            StringBuilder sb = new StringBuilder();
            if (EngineHost.ActiveSceneName != scene)
            {
                sb.Append("scene ").Append(EngineHost.ActiveSceneName).Append('\n');
            }
            foreach (EventInstance sound in newSounds())
            {
                // The report lists the scene change first, then the sounds, then the quit;
                // View.IsMusic decides whether a path is printed as music or as sound.
                sb.Append(View.IsMusic(sound.path) ? "music " : "sound ").Append(sound.path).Append('\n');
            }
            if (EngineHost.QuitRequested && !quit)
            {
                sb.Append("quit\n");
            }
            return sb.ToString();
        }

        /// <summary>Instances started since the last look, in the order they were made.</summary>
        static List<EventInstance> newSounds()
        {
            List<EventInstance> started = new List<EventInstance>();
            foreach (EventInstance sound in FMODUnity.RuntimeManager.Instances)
            {
                // An instance that is not playing when looked at is neither reported nor recorded,
                // so a sound that starts and stops within the frames never appears.
                if (sound.isPlaying && _heard.Add(sound))
                {
                    started.Add(sound);
                }
            }
            return started;
        }

        static KeyCode key(string[] words)
        {
            KeyCode k;
            // Needs exactly two words. The parse ignores case, so "return" matches Return.
            if (words.Length != 2 || !Enum.TryParse(words[1], true, out k))
            {
                throw new CommandException("usage: " + words[0] + " KEY, KEY a KeyCode name (A, Return, Space, UpArrow, Escape, Alpha2...)");
            }
            return k;
        }

        static Button button(string name)
        {
            Button b;
            // Enum.TryParse also accepts a numeric string such as "3" as an underlying value; the
            // int.TryParse check rejects those, so only button names are taken.
            if (!Enum.TryParse(name, true, out b) || int.TryParse(name, out _))
            {
                throw new CommandException("unknown button '" + name + "': " + string.Join(" ", Enum.GetNames(typeof(Button))));
            }
            return b;
        }

        static int padNumber(string[] words, int count)
        {
            int pad;
            // The word count is checked first, so words[1] exists when it is parsed. The usage
            // message adds " ..." when more arguments follow N.
            if (words.Length != count || !int.TryParse(words[1], out pad) || pad < 1 || pad > 4)
            {
                throw new CommandException("usage: " + words[0] + " N" + (count > 2 ? " ..." : "") + ", N a pad 1-4");
            }
            return pad;
        }

        static float number(string word, float min, float max)
        {
            float f;
            // The invariant culture makes "0.5" parse whatever the system locale is. The bounds
            // are inclusive, so a stick value of "-1.5" fails.
            if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f) || f < min || f > max)
            {
                throw new CommandException("'" + word + "' is not a number from " + min + " to " + max);
            }
            return f;
        }

        /// <summary>A pad command on an unplugged pad plugs it in first.</summary>
        static void plugIn(int pad)
        {
            if (!GamePad.GetState((PlayerIndex)(pad - 1)).IsConnected)
            {
                GamePad.SetConnected(pad - 1, true);
            }
        }

        /// <summary>
        /// Buttons go to the pad's buttons; LT/RT pull a trigger fully, stick directions push the
        /// stick fully that way (releasing one centres that axis).
        /// </summary>
        static void setButton(int pad, Button b, bool down)
        {
            plugIn(pad);
            int p = pad - 1;
            // v is 1 or 0, and each direction sets only one axis. Pressing UP then RIGHT leaves
            // the stick at (1,1), and releasing LEFT sets x to -0, which centres it.
            float v = down ? 1 : 0;
            switch (b)
            {
                // Triggers are sent as a pair with the other trigger's stored value, so pulling LT
                // does not release a held RT.
                case Button.LT: _leftTrigger[p] = v; GamePad.SetTriggers(p, _leftTrigger[p], _rightTrigger[p]); return;
                case Button.RT: _rightTrigger[p] = v; GamePad.SetTriggers(p, _leftTrigger[p], _rightTrigger[p]); return;
                case Button.LSTICK_UP: _left[p].y = v; break;
                case Button.LSTICK_DOWN: _left[p].y = -v; break;
                case Button.LSTICK_LEFT: _left[p].x = -v; break;
                case Button.LSTICK_RIGHT: _left[p].x = v; break;
                case Button.RSTICK_UP: _right[p].y = v; break;
                case Button.RSTICK_DOWN: _right[p].y = -v; break;
                case Button.RSTICK_LEFT: _right[p].x = -v; break;
                case Button.RSTICK_RIGHT: _right[p].x = v; break;
                default: GamePad.SetButton(p, padButton(b), down); return;
            }
            // Only the eight stick directions reach this line.
            sendSticks(pad);
        }

        static void sendSticks(int pad)
        {
            GamePad.SetLeftStick(pad - 1, _left[pad - 1].x, _left[pad - 1].y);
            GamePad.SetRightStick(pad - 1, _right[pad - 1].x, _right[pad - 1].y);
        }

        static string padButton(Button b)
        {
            switch (b)
            {
                case Button.START: return "Start";
                case Button.BACK: return "Back";
                case Button.LB: return "LeftShoulder";
                case Button.RB: return "RightShoulder";
                case Button.LSTICK_PRESS: return "LeftStick";
                case Button.RSTICK_PRESS: return "RightStick";
                case Button.DPAD_UP: return "DPadUp";
                case Button.DPAD_DOWN: return "DPadDown";
                case Button.DPAD_LEFT: return "DPadLeft";
                case Button.DPAD_RIGHT: return "DPadRight";
                // The names A, B, X and Y are used as the enum spells them.
                default: return b.ToString();   // A B X Y
            }
        }

        /// <summary>
        /// These are errors a user can cause; Execute prints them as an error line instead of
        /// letting them escape.
        /// </summary>
        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }
    }
}
