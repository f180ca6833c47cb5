using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using MyCollections;
using MyInput.Internal;

namespace MyInput {
    /// <summary>
    /// A player's controller: one instance per controller index (starting at 1), shared by every
    /// scene. Maps actions to buttons, can be silenced, vibrates the pad and tells when it is
    /// unplugged. Polled once per rendered frame, so menus still get input while Time.timeScale is 0.
    /// </summary>
    public class InputClass {
        private static Dictionary<int, InputClass> _instances = new Dictionary<int, InputClass>();
        private static InputUpdater _updater;

        public static InputClass GetInputInstance (int controllerIndex_) {
            InputClass input;
            if (!_instances.TryGetValue(controllerIndex_, out input)) {
                BaseInputImp imp;
                if (controllerIndex_ == GlobalVariables.instance.keyboardControllerIndex) {
                    imp = new KeyboardInputImp(controllerIndex_);
                }
                else {
                    imp = new XInputImp(controllerIndex_);
                }
                input = new InputClass(imp);
                _instances.Add(controllerIndex_, input);
            }
            if (_updater == null) {
                _updater = new GameObject("InputUpdater").AddComponent<InputUpdater>();
                Object.DontDestroyOnLoad(_updater.gameObject);
            }
            return input;
        }

        /// <summary>
        /// Called by InputUpdater every frame, before and after the frame's behaviours.
        /// </summary>
        internal static void updateAll () {
            foreach (InputClass input in _instances.Values.ToArray()) {
                input.poll();
                input.updateVibration();
            }
        }
        internal static void lateUpdateAll () {
            foreach (InputClass input in _instances.Values.ToArray()) {
                if (input._imp.WasConnected && !input._imp.Connected) {
                    input._onControllerDisconnect.Invoke(input);
                }
                input._imp.LateUpdate();
            }
        }

        private BaseInputImp _imp;
        private Keybindings _keybindings = createDefaultKeybindings();
        private int _polledFrame = -1;
        private InputEvent _onControllerDisconnect = new InputEvent();

        private InputClass (BaseInputImp imp_) {
            _imp = imp_;
            enableInput = true;
            enableMovement = true;
            enableLook = true;
        }

        /// <summary>
        /// Menus check the left stick (MOVE_*) and the dpad separately, and the level editor uses
        /// the dpad, A, B, X, Y, LB and RB directly, so MOVE_* is the stick only.
        /// </summary>
        private static Keybindings createDefaultKeybindings () {
            return new Keybindings(
                new[] { Button.LSTICK_DOWN }, new[] { Button.LSTICK_LEFT }, new[] { Button.LSTICK_RIGHT }, new[] { Button.LSTICK_UP },
                new[] { Button.RSTICK_DOWN }, new[] { Button.RSTICK_LEFT }, new[] { Button.RSTICK_RIGHT }, new[] { Button.RSTICK_UP },
                new[] { Button.RT, Button.RB },     // shoot
                new[] { Button.LT, Button.LB },     // block
                new[] { Button.A },                 // jump
                new[] { Button.X },                 // use pickup
                new[] { Button.Y },                 // charge, on a button of its own
                new[] { Button.START },
                new[] { Button.A },                 // confirm
                new[] { Button.B },                 // cancel
                new[] { Button.DPAD_UP },           // taunt1
                new[] { Button.DPAD_DOWN },         // taunt2
                Axis.LSTICK_HORIZONTAL, Axis.LSTICK_VERTICAL, Axis.RSTICK_HORIZONTAL, Axis.RSTICK_VERTICAL);
        }

        // Edges are worked out at the first read of a frame or at InputUpdater's Update, whichever
        // comes first, so every reader sees a press in the same single frame.
        private void poll () {
            if (_polledFrame != Time.frameCount) {
                _polledFrame = Time.frameCount;
                _imp.Update();
            }
        }

        #region properties
        public int controllerIndex {
            get { return _imp.controllerIndex; }
        }
        /// <summary>
        /// With enableInput off every query gives false or zero (e.g. during the countdown).
        /// </summary>
        public bool enableInput { get; set; }
        /// <summary>
        /// Off zeroes movementVector, e.g. while charging or taunting.
        /// </summary>
        public bool enableMovement { get; set; }
        /// <summary>
        /// Off zeroes lookVector.
        /// </summary>
        public bool enableLook { get; set; }
        public Vector2 movementVector {
            get {
                poll();
                return enableInput && enableMovement ? _imp.MovementVector : Vector2.zero;
            }
        }
        public Vector2 lookVector {
            get {
                poll();
                return enableInput && enableLook ? _imp.LookVector : Vector2.zero;
            }
        }
        public InputEvent OnControllerDisconnect {
            get { return _onControllerDisconnect; }
        }
        #endregion

        #region buttons
        public bool WasButtonPressed (Action a_) {
            poll();
            return enableInput && _imp.anyButtonPressed(_keybindings.correspondingButtons(a_));
        }
        public bool WasButtonPressed (Button b_) {
            poll();
            return enableInput && _imp.WasButtonPressed(b_);
        }
        public bool IsButtonDown (Action a_) {
            poll();
            return enableInput && _imp.anyButtonDown(_keybindings.correspondingButtons(a_));
        }
        public bool IsButtonDown (Button b_) {
            poll();
            return enableInput && _imp.IsButtonDown(b_);
        }
        public bool WasButtonReleased (Action a_) {
            poll();
            return enableInput && _imp.anyButtonReleased(_keybindings.correspondingButtons(a_));
        }
        public bool WasButtonReleased (Button b_) {
            poll();
            return enableInput && _imp.WasButtonReleased(b_);
        }
        /// <summary>
        /// Presses and releases of this frame are forgotten; held buttons stay down.
        /// </summary>
        public void resetButtonStates () {
            poll();
            _imp.resetButtonStates();
        }
        #endregion

        #region vibration
        // Continuous vibrations by id, summed while they run.
        private Dictionary<string, FloatyPair> _vibrations = new Dictionary<string, FloatyPair>();
        // One-shot vibrations; third holds the Time.time they end at.
        private List<FloatyTuple> _timedVibrations = new List<FloatyTuple>();
        private bool _vibrationPaused = false;
        private FloatyPair _motors = new FloatyPair(0, 0);

        /// <summary>
        /// One shot: left motor, right motor, duration in seconds of game time.
        /// </summary>
        public void vibrateController (FloatyTuple vibration_) {
            _timedVibrations.Add(new FloatyTuple(vibration_.first, vibration_.second, Time.time + vibration_.third));
        }
        /// <summary>
        /// Left and right motor until stopVibration(id_); a second call with the same id replaces it.
        /// </summary>
        public void vibrateController (FloatyPair vibration_, string id_) {
            _vibrations[id_] = vibration_;
        }
        public void stopVibration (string id_) {
            _vibrations.Remove(id_);
        }
        /// <summary>
        /// Silences the motors but keeps the vibrations, e.g. while the game is paused.
        /// </summary>
        public void PauseControllerVibration (bool pause_) {
            _vibrationPaused = pause_;
        }

        private void updateVibration () {
            _timedVibrations.RemoveAll(x => x.third <= Time.time);
            FloatyPair motors = new FloatyPair(0, 0);
            if (!_vibrationPaused) {
                motors = _vibrations.Values.Sum() + _timedVibrations.Select(x => new FloatyPair(x.first, x.second)).Sum();
            }
            // Only changes are sent to the pad.
            if (motors.first != _motors.first || motors.second != _motors.second) {
                _motors = motors;
                GamePad.SetVibration((PlayerIndex)(controllerIndex - 1), Mathf.Clamp01(motors.first), Mathf.Clamp01(motors.second));
            }
        }
        #endregion
    }
}
