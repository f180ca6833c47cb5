// Stand-in for XInputDotNetPure (XInput game pads): four pads, unplugged at start, whose state the player's commands
// set through the stand-in setters; there are no motors to vibrate.
using System;
using UnityEngine;

namespace XInputDotNetPure
{
    /// <summary>
    /// Unlike XInputDotNetPure, whose PlayerIndex names One to Four, this enum has no members.
    /// Callers reach a pad only by casting an int, and a value outside 0..3 makes GetState throw
    /// IndexOutOfRangeException.
    /// </summary>
    public enum PlayerIndex
    {
    }

    // Released is 0, so a blank state has every button up.
    public enum ButtonState
    {
        Pressed = 1,
        Released = 0
    }

    public struct GamePadButtons
    {
        public ButtonState Start, Back, LeftStick, RightStick, LeftShoulder, RightShoulder, A, B, X, Y;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            public float X, Y;
        }

        public StickValue Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        private static readonly GamePadState[] _pads = new GamePadState[4];

        static GamePad()
        {
            EngineHost.OnReset += () => Array.Clear(_pads);
        }

        /// <summary>
        /// Returns a copy of the struct the setters below stored, rather than polling a device, so
        /// later setter calls show up only on the next GetState.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return _pads[(int)playerIndex];
        }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
        }

        // Stand-in controls, pad 0..3.
        public static void SetConnected(int pad, bool connected)
        {
            _pads[pad].IsConnected = connected;
        }

        public static void SetButton(int pad, string button, bool pressed)
        {
            ButtonState state = pressed ? ButtonState.Pressed : ButtonState.Released;
            switch (button)
            {
                case "A": _pads[pad].Buttons.A = state; break;
                case "B": _pads[pad].Buttons.B = state; break;
                case "X": _pads[pad].Buttons.X = state; break;
                case "Y": _pads[pad].Buttons.Y = state; break;
                case "Start": _pads[pad].Buttons.Start = state; break;
                case "Back": _pads[pad].Buttons.Back = state; break;
                case "LeftShoulder": _pads[pad].Buttons.LeftShoulder = state; break;
                case "RightShoulder": _pads[pad].Buttons.RightShoulder = state; break;
                case "LeftStick": _pads[pad].Buttons.LeftStick = state; break;
                case "RightStick": _pads[pad].Buttons.RightStick = state; break;
                case "DPadUp": _pads[pad].DPad.Up = state; break;
                case "DPadDown": _pads[pad].DPad.Down = state; break;
                case "DPadLeft": _pads[pad].DPad.Left = state; break;
                case "DPadRight": _pads[pad].DPad.Right = state; break;
                default: throw new ArgumentException("no pad button " + button);
            }
        }

        public static void SetLeftStick(int pad, float x, float y)
        {
            _pads[pad].ThumbSticks.Left = new GamePadThumbSticks.StickValue { X = x, Y = y };
        }

        public static void SetRightStick(int pad, float x, float y)
        {
            _pads[pad].ThumbSticks.Right = new GamePadThumbSticks.StickValue { X = x, Y = y };
        }

        public static void SetTriggers(int pad, float left, float right)
        {
            _pads[pad].Triggers = new GamePadTriggers { Left = left, Right = right };
        }
    }
}
