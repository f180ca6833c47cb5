using System;
using System.Collections.Generic;
using UnityEngine;

namespace MyInput.Internal {
    /// <summary>
    /// The keyboard, for the controller index GlobalVariables.keyboardControllerIndex. The XInput pad
    /// of the same index works alongside it, so that player has a controller with or without a pad,
    /// and a keyboard is never unplugged.
    ///
    /// Keyboard layout:
    ///   LSTICK_UP/DOWN/LEFT/RIGHT  W S A D, and the arrow keys
    ///   RSTICK_UP/DOWN/LEFT/RIGHT  I K J L
    ///   DPAD_UP/DOWN/LEFT/RIGHT    8 2 4 6 (number row or keypad)
    ///   A Return, Space    B Escape    X X    Y Y
    ///   LB Q    RB E    LT Z    RT C
    ///   START P    BACK Tab    LSTICK_PRESS F    RSTICK_PRESS H
    /// </summary>
    public class KeyboardInputImp : XInputImp {
        private static readonly Dictionary<Button, KeyCode[]> KEYS = new Dictionary<Button, KeyCode[]>() {
            { Button.START, new[] { KeyCode.P } },
            { Button.BACK, new[] { KeyCode.Tab } },
            { Button.A, new[] { KeyCode.Return, KeyCode.Space } },
            { Button.B, new[] { KeyCode.Escape } },
            { Button.X, new[] { KeyCode.X } },
            { Button.Y, new[] { KeyCode.Y } },
            { Button.LT, new[] { KeyCode.Z } },
            { Button.LB, new[] { KeyCode.Q } },
            { Button.RT, new[] { KeyCode.C } },
            { Button.RB, new[] { KeyCode.E } },
            { Button.LSTICK_UP, new[] { KeyCode.W, KeyCode.UpArrow } },
            { Button.LSTICK_DOWN, new[] { KeyCode.S, KeyCode.DownArrow } },
            { Button.LSTICK_LEFT, new[] { KeyCode.A, KeyCode.LeftArrow } },
            { Button.LSTICK_RIGHT, new[] { KeyCode.D, KeyCode.RightArrow } },
            { Button.LSTICK_PRESS, new[] { KeyCode.F } },
            { Button.RSTICK_UP, new[] { KeyCode.I } },
            { Button.RSTICK_DOWN, new[] { KeyCode.K } },
            { Button.RSTICK_LEFT, new[] { KeyCode.J } },
            { Button.RSTICK_RIGHT, new[] { KeyCode.L } },
            { Button.RSTICK_PRESS, new[] { KeyCode.H } },
            { Button.DPAD_UP, new[] { KeyCode.Alpha8, KeyCode.Keypad8 } },
            { Button.DPAD_DOWN, new[] { KeyCode.Alpha2, KeyCode.Keypad2 } },
            { Button.DPAD_LEFT, new[] { KeyCode.Alpha4, KeyCode.Keypad4 } },
            { Button.DPAD_RIGHT, new[] { KeyCode.Alpha6, KeyCode.Keypad6 } },
        };

        // Frame in which resetButtonStates was called; key presses and releases are ignored for
        // the rest of it.
        private int _resetFrame = -1;

        public KeyboardInputImp (int controllerIndex_) : base(controllerIndex_) {
        }

        #region properties
        public override bool Connected {
            get { return true; }
        }
        public override InputType Type {
            get { return InputType.KEYBOARD; }
        }
        public override Vector2 MovementVector {
            get { return Vector2.ClampMagnitude(base.MovementVector + keyVector(Button.LSTICK_RIGHT, Button.LSTICK_LEFT, Button.LSTICK_UP, Button.LSTICK_DOWN), 1); }
        }
        public override Vector2 LookVector {
            get { return Vector2.ClampMagnitude(base.LookVector + keyVector(Button.RSTICK_RIGHT, Button.RSTICK_LEFT, Button.RSTICK_UP, Button.RSTICK_DOWN), 1); }
        }
        #endregion

        private Vector2 keyVector (Button right_, Button left_, Button up_, Button down_) {
            return new Vector2((keyDown(right_) ? 1 : 0) - (keyDown(left_) ? 1 : 0), (keyDown(up_) ? 1 : 0) - (keyDown(down_) ? 1 : 0));
        }

        private bool keyDown (Button b_) {
            return Array.Exists(KEYS[b_], Input.GetKey);
        }

        public override void resetButtonStates () {
            base.resetButtonStates();
            _resetFrame = Time.frameCount;
        }

        public override bool WasButtonPressed (Button b_) {
            return base.WasButtonPressed(b_) || (_resetFrame != Time.frameCount && Array.Exists(KEYS[b_], Input.GetKeyDown));
        }
        public override bool WasButtonReleased (Button b_) {
            return base.WasButtonReleased(b_) || (_resetFrame != Time.frameCount && Array.Exists(KEYS[b_], Input.GetKeyUp));
        }
        public override bool IsButtonDown (Button b_) {
            return base.IsButtonDown(b_) || keyDown(b_);
        }
    }
}
