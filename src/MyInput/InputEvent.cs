/*
 * Declares a Unity event that hands an InputClass to its listeners, and a keybinding set. The
 * keybinding set maps each input action to the buttons that fire it and holds four axes for
 * movement and looking. Lookups go both ways: action to buttons through the dictionary, and button
 * to action by scanning every entry.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyInput {
    public class InputEvent : UnityEvent<InputClass> {
    }
    [Serializable]
    public struct Keybindings {
        // maps Action to the set of keys that fire that action. key 
        public Dictionary<Action, Button[]> _keyMapper;
        public Axis horizontalMovementAxis;
        public Axis verticalMovementAxis;
        public Axis horizontalLookAxis;
        public Axis verticalLookAxis;
        public Keybindings(Button[] moveDown, Button[] moveLeft, Button[] moveRight, Button[] moveUp, Button[] lookDown, Button[] lookLeft, Button[] lookRight, Button[] lookUp, Button[] shoot, Button[] defend, Button[] jump,
            Button[] usePickup, Button[] charge, Button[] start, Button[] confirm, Button[] cancel, Button[] taunt1, Button[] taunt2, Axis horizontalMove, Axis verticalMove, Axis horizontalLook, Axis verticalLook) {
            // Each of the 18 actions gets one entry, and NO_ACTION gets none. A
            // default-constructed Keybindings has a null map.
            this._keyMapper = new Dictionary<Action, Button[]>();
            this.horizontalMovementAxis = horizontalMove;
            this.verticalMovementAxis = verticalMove;
            this.horizontalLookAxis = horizontalLook;
            this.verticalLookAxis = verticalLook;
            this._keyMapper.Add(Action.LOOK_DOWN, lookDown);
            this._keyMapper.Add(Action.LOOK_LEFT, lookLeft);
            this._keyMapper.Add(Action.LOOK_RIGHT, lookRight);
            this._keyMapper.Add(Action.LOOK_UP, lookUp);
            this._keyMapper.Add(Action.MOVE_DOWN, moveDown);
            this._keyMapper.Add(Action.MOVE_LEFT, moveLeft);
            this._keyMapper.Add(Action.MOVE_RIGHT, moveRight);
            this._keyMapper.Add(Action.MOVE_UP, moveUp);
            this._keyMapper.Add(Action.SHOOT, shoot);
            this._keyMapper.Add(Action.BLOCK, defend);
            this._keyMapper.Add(Action.JUMP, jump);
            this._keyMapper.Add(Action.USE_PICKUP, usePickup);
            this._keyMapper.Add(Action.CHARGE, charge);
            this._keyMapper.Add(Action.START, start);
            this._keyMapper.Add(Action.CONFIRM, confirm);
            this._keyMapper.Add(Action.CANCEL, cancel);
            this._keyMapper.Add(Action.TAUNT1, taunt1);
            this._keyMapper.Add(Action.TAUNT2, taunt2);
        }
        /// <summary>
        /// Throws KeyNotFoundException for an action the constructor did not add, such as
        /// NO_ACTION.
        /// </summary>
        public Button[] correspondingButtons(Action a_) {
            return _keyMapper[a_];
        }
        /// <summary>
        /// Returns the first action whose button array contains b_, or NO_ACTION when none does. If
        /// a button is bound to several actions, which one is returned depends on dictionary
        /// enumeration order.
        /// </summary>
        public Action buttonMappedAction(Button b_) {
            foreach(KeyValuePair<Action, Button[]> pair in _keyMapper) {
                if (pair.Value.Contains(b_)) {
                    return pair.Key;
                }
            }
            return Action.NO_ACTION;
        }
    }
}
