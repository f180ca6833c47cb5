/*
 * Polls one XInput pad through XInputDotNetPure and keeps two button arrays, this frame's and the
 * last, whose roles swap on each Update. Update is the only method here that reads the pad. The
 * press, release and down queries, and the any-button helpers built on them, only read the arrays,
 * so they give the same answer all frame. resetButtonStates copies the current array over the
 * previous one, which hides every edge until the next Update.
 */
using System;
using UnityEngine;
using XInputDotNetPure;

namespace MyInput.Internal {
    /// <summary>
    /// Reads the XInput pad of its controller index (index 1 is the first pad). Stick and trigger
    /// axes past GlobalVariables.controllerAxisButtonDeadZone count as the LSTICK_*, RSTICK_*, LT
    /// and RT buttons. Update must run once per frame: the buttons of the frame before give the
    /// pressed and released edges.
    /// </summary>
    public class XInputImp : BaseInputImp {
        /// <summary>
        /// Button values index the arrays directly, so they must run from 0 to BUTTON_COUNT - 1.
        /// </summary>
        private static readonly int BUTTON_COUNT = Enum.GetValues(typeof(Button)).Length;

        private int _controllerIndex;
        /// <summary>
        /// Until the first Update this holds its default value, so Connected reads false.
        /// </summary>
        private GamePadState _state;
        private bool[] _down = new bool[BUTTON_COUNT];
        private bool[] _wasDown = new bool[BUTTON_COUNT];

        public XInputImp (int controllerIndex_) {
            _controllerIndex = controllerIndex_;
        }

        #region properties
        public override bool Connected {
            get { return _state.IsConnected; }
        }
        public override InputType Type {
            get { return InputType.XINPUT; }
        }
        public override int controllerIndex {
            get { return _controllerIndex; }
        }
        public override Vector2 MovementVector {
            get { return new Vector2(_state.ThumbSticks.Left.X, _state.ThumbSticks.Left.Y); }
        }
        public override Vector2 LookVector {
            get { return new Vector2(_state.ThumbSticks.Right.X, _state.ThumbSticks.Right.Y); }
        }
        #endregion

        public override void Update () {
            // PlayerIndex counts from zero: controller index 1 reads PlayerIndex.One, whose value
            // is 0.
            _state = GamePad.GetState((PlayerIndex)(_controllerIndex - 1));
            // The swap makes the last reads the previous frame without allocating. The reused
            // array is fully overwritten by the loop below. Running Update twice in a frame would
            // make both arrays equal, and that frame's edges would be lost.
            bool[] temp = _wasDown;
            _wasDown = _down;
            _down = temp;
            // Read once per Update, so a changed dead zone applies from the next frame on.
            float deadZone = GlobalVariables.instance.controllerAxisButtonDeadZone;
            for (int i = 0; i < BUTTON_COUNT; ++i) {
                _down[i] = readButton((Button)i, deadZone);
            }
        }

        private bool readButton (Button b_, float deadZone_) {
            switch (b_) {
                case Button.START: return _state.Buttons.Start == ButtonState.Pressed;
                case Button.BACK: return _state.Buttons.Back == ButtonState.Pressed;
                case Button.A: return _state.Buttons.A == ButtonState.Pressed;
                case Button.B: return _state.Buttons.B == ButtonState.Pressed;
                case Button.X: return _state.Buttons.X == ButtonState.Pressed;
                case Button.Y: return _state.Buttons.Y == ButtonState.Pressed;
                // With a dead zone of 0.3, a trigger at 0.5 counts as LT held and one at 0.3 does
                // not, because the comparison is strict.
                case Button.LT: return _state.Triggers.Left > deadZone_;
                case Button.LB: return _state.Buttons.LeftShoulder == ButtonState.Pressed;
                case Button.RT: return _state.Triggers.Right > deadZone_;
                case Button.RB: return _state.Buttons.RightShoulder == ButtonState.Pressed;
                case Button.LSTICK_UP: return _state.ThumbSticks.Left.Y > deadZone_;
                // Each axis feeds two opposite buttons through the signed dead zone. With 0.3, a Y
                // of -0.4 sets LSTICK_DOWN only, and a Y of 0.2 sets neither.
                case Button.LSTICK_DOWN: return _state.ThumbSticks.Left.Y < -deadZone_;
                case Button.LSTICK_LEFT: return _state.ThumbSticks.Left.X < -deadZone_;
                case Button.LSTICK_RIGHT: return _state.ThumbSticks.Left.X > deadZone_;
                case Button.LSTICK_PRESS: return _state.Buttons.LeftStick == ButtonState.Pressed;
                case Button.RSTICK_UP: return _state.ThumbSticks.Right.Y > deadZone_;
                case Button.RSTICK_DOWN: return _state.ThumbSticks.Right.Y < -deadZone_;
                case Button.RSTICK_LEFT: return _state.ThumbSticks.Right.X < -deadZone_;
                case Button.RSTICK_RIGHT: return _state.ThumbSticks.Right.X > deadZone_;
                case Button.RSTICK_PRESS: return _state.Buttons.RightStick == ButtonState.Pressed;
                case Button.DPAD_UP: return _state.DPad.Up == ButtonState.Pressed;
                case Button.DPAD_DOWN: return _state.DPad.Down == ButtonState.Pressed;
                case Button.DPAD_LEFT: return _state.DPad.Left == ButtonState.Pressed;
                case Button.DPAD_RIGHT: return _state.DPad.Right == ButtonState.Pressed;
                // Any Button value not listed reads as never down.
                default: return false;
            }
        }

        /// <summary>
        /// Held buttons stay down, but no press or release is seen again until the next frame.
        /// </summary>
        public override void resetButtonStates () {
            // After the copy, _down equals _wasDown for every button, so WasButtonPressed and
            // WasButtonReleased return false until the arrays differ again.
            Array.Copy(_down, _wasDown, BUTTON_COUNT);
        }

        public override bool WasButtonPressed (Button b_) {
            // True only in the first frame of a hold: up last frame and down now.
            return _down[(int)b_] && !_wasDown[(int)b_];
        }
        public override bool WasButtonReleased (Button b_) {
            return !_down[(int)b_] && _wasDown[(int)b_];
        }
        public override bool IsButtonDown (Button b_) {
            return _down[(int)b_];
        }

        public override bool anyButtonPressed () {
            return anyButtonPressed((Button[])Enum.GetValues(typeof(Button)));
        }
        public override bool anyButtonPressed (Button[] buttons_) {
            // True if at least one of the given buttons got its press this frame; an empty array
            // gives false.
            return Array.Exists(buttons_, WasButtonPressed);
        }
        public override bool anyButtonDown () {
            return anyButtonDown((Button[])Enum.GetValues(typeof(Button)));
        }
        public override bool anyButtonDown (Button[] buttons_) {
            return Array.Exists(buttons_, IsButtonDown);
        }
        public override bool anyButtonReleased () {
            return anyButtonReleased((Button[])Enum.GetValues(typeof(Button)));
        }
        public override bool anyButtonReleased (Button[] buttons_) {
            return Array.Exists(buttons_, WasButtonReleased);
        }
    }
}
