/*
 * Abstract base for one input device. Subclasses report connection, type, controller index, look
 * and movement vectors, and button states. The virtual hooks are named after Unity's update and
 * lifecycle messages but receive nothing unless another object calls them.
 */
using System;
using UnityEngine;

namespace MyInput.Internal {
    public abstract class BaseInputImp {
        #region properties
        abstract public bool Connected { 
            get;
        }
        public bool WasConnected { get; private set; }
        abstract public InputType Type { 
            get;
        }
        abstract public int controllerIndex {
            get;
        }
        abstract public Vector2 LookVector {
            get;
        }
        abstract public Vector2 MovementVector {
            get;
        }
        #endregion
        #region interface
        virtual public void Update () {
        }
        virtual public void FixedUpdate () {
        }
        /// <summary>
        /// Snapshots Connected at the end of each frame, so comparing Connected with WasConnected
        /// in the next frame reveals a connect or disconnect. An override must call this base to
        /// keep that working.
        /// </summary>
        virtual public void LateUpdate () {
            WasConnected = Connected;
        }
        virtual public void OnDestroy () {
        }
        virtual public void OnDisable () {
        }
        virtual public void OnEnable () {
        }
        abstract public void resetButtonStates ();
        
        abstract public bool anyButtonPressed ();
        abstract public bool anyButtonPressed (Button[] buttons_);

        abstract public bool anyButtonDown ();
        abstract public bool anyButtonDown (Button[] buttons_);

        abstract public bool anyButtonReleased ();
        abstract public bool anyButtonReleased (Button[] buttons_);

        abstract public bool WasButtonPressed (Button b_);
        abstract public bool WasButtonReleased (Button b_);

        abstract public bool IsButtonDown (Button b_);
        #endregion
    }
}
