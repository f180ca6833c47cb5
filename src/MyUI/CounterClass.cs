/*
 * Lets the player step an integer up or down, with a repeat while a key is held. The value is
 * shown through a NumberHolderClass and can be clamped to lower and upper bounds. A full Enter
 * selects the number and remembers its value; after one skipped frame it reads input until confirm
 * keeps the value or cancel restores it, and then Exit notifies registered listeners. SoftEnter
 * reads the step keys at once without confirm or cancel, and SoftExit only stops input. Arrow
 * images are visible only while input instances are held.
 */
using MyInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = MyInput.Button;

namespace MyUI
{
    public class CounterClass : BaseUIElementClass, Enterable, SoftEnterable
    {
        /// <summary>
        /// Set by SoftEnter and cleared by Enter; while true, OnUpdate skips its first-frame wait
        /// and ignores confirm and cancel.
        /// </summary>
        private bool _softEnter = false;
        [SerializeField]
        protected bool _enableLowerBound;
        [SerializeField]
        protected bool _enableUpperBound;
        [SerializeField]
        protected int _lowerBound;
        [SerializeField]
        protected int _upperBound;
        [SerializeField]
        private Image[] arrows;
        [SerializeField]
        private Action _increaseValue = Action.MOVE_UP;
        [SerializeField]
        private Action _decreaseValue = Action.MOVE_DOWN;
        [SerializeField]
        private Button _altIncreaseValue = Button.DPAD_UP;
        [SerializeField]
        private Button _altDecreaseValue = Button.DPAD_DOWN;
        /// <summary>
        /// Null whenever the counter is not entered; OnUpdate returns at once in that state.
        /// </summary>
        protected InputClass[] _inputInstances;
        /// <summary>
        /// False right after Enter, so the first OnUpdate only sets it and reads no input.
        /// </summary>
        protected bool _shouldUpdate;
        [SerializeField]
        protected NumberHolderClass _valueHolder;
        [SerializeField]
        private GameObject _textParent;
        private BaseButtonClass[] _texts;
        [SerializeField]
        protected float timeUntilRepeat;
        [SerializeField]
        private int startingValue;
        /// <summary>
        /// Time each input instance last freshly pressed a step key, indexed like _inputInstances
        /// and rebuilt on each enter.
        /// </summary>
        protected float[] heldStartTime;

        private EnterableMessage OnExitCallback = new EnterableMessage();

        /// <summary>
        /// Value captured at Enter and written back when cancel is pressed.
        /// </summary>
        private float _previousValue = 0;

        protected override void OnAwake()
        {
            // Only components one layer below _textParent are used as the labels that are selected
            // and deselected along with the counter.
            _texts = _textParent.getComponentsInChildrenXLayersDown<BaseButtonClass>(1);
            foreach(BaseButtonClass bc in _texts)
            {
                bc.set(bc);
            }
            hideArrows();
            base.OnAwake();
            // Runs after base.OnAwake and goes through the bounds clamp, so a starting value
            // outside the enabled bounds is stored clamped.
            setValue(startingValue);
        }

        protected override void OnStart()
        {
            base.OnStart();

            foreach(BaseButtonClass bc_ in _texts)
            {
                bc_.DeSelect();
            }

            _valueHolder.DeSelect();
        }

        public void setValue(int value_)
        {
            // A disabled bound is replaced by value_ itself, which leaves that side unclamped.
            // With only the upper bound 10 enabled, 12 becomes Clamp(12, 12, 10) = 10; with only
            // the lower bound 0 enabled, -1 becomes Clamp(-1, 0, -1) = 0.
            value_ = Mathf.Clamp(value_, (_enableLowerBound ? _lowerBound : value_), _enableUpperBound ? _upperBound : value_);
            _valueHolder.setValue((uint)value_);
        }

        public int getValue()
        {
            return Mathf.RoundToInt(_valueHolder.getValue());
        }

        protected override void OnUpdate()
        {
            if (_inputInstances == null) return;
            // should be called just when scene starts, so that the player confirming done shopping
            // doesn't instantly get queried if they really want to exit the scene. 
            if (_shouldUpdate || _softEnter)
            {
                for (int n = 0; n < _inputInstances.Length; ++n)
                {
                    // Within one input instance, step keys take priority over confirm and cancel,
                    // and increase over decrease. A fresh press steps once and restarts that
                    // instance's hold timer.
                    if(_inputInstances[n].WasButtonPressed(_increaseValue) || _inputInstances[n].WasButtonPressed(_altIncreaseValue))
                    {
                        heldStartTime[n] = Time.time;
                        IncreaseValue();
                    }
                    else if (_inputInstances[n].IsButtonDown(_increaseValue) || _inputInstances[n].IsButtonDown(_altIncreaseValue))
                    {
                        // The hold timer is not reset here, so once timeUntilRepeat has passed,
                        // the value steps every frame while the key is held. With 0.4, for
                        // example, repeats start 0.4 s after the press.
                        if (Time.time - heldStartTime[n] >= timeUntilRepeat)
                        {
                            IncreaseValue();
                        }
                    }
                    else if (_inputInstances[n].WasButtonPressed(_decreaseValue) || _inputInstances[n].WasButtonPressed(_altDecreaseValue))
                    {
                        heldStartTime[n] = Time.time;
                        DecreaseValue();
                    }
                    else if (_inputInstances[n].IsButtonDown(_decreaseValue) || _inputInstances[n].IsButtonDown(_altDecreaseValue))
                    {
                        if (Time.time - heldStartTime[n] >= timeUntilRepeat)
                        {
                            DecreaseValue();
                        }
                    }
                    else if (!_softEnter)
                    {
                        // Only a full Enter reaches this branch; a soft entry never exits on its
                        // own.
                        if (_inputInstances[n].WasButtonPressed(Action.CANCEL) || _inputInstances[n].WasButtonPressed(Action.CONFIRM))
                        {
                            if(_inputInstances[n].WasButtonPressed(Action.CANCEL))
                            {
                                _valueHolder.setValue(_previousValue);
                            }
                            Exit();
                            // Exit clears _inputInstances and heldStartTime, so the loop must stop
                            // here.
                            break;
                        }
                    }
                }
            }
            else
            {
                _shouldUpdate = true;
            }
        }
        
        private void IncreaseValue()
        {
            AudioManager.instance.playSound(UISoundPlayer.navigationSound);
            // The held float is truncated to int before stepping, and setValue then applies the
            // bounds.
            setValue(((int)_valueHolder.getValue()) + 1);
        }

        private void DecreaseValue()
        {
            AudioManager.instance.playSound(UISoundPlayer.navigationSound);
            setValue(((int)_valueHolder.getValue()) - 1);
        }

        protected override void OnSelect()
        {
            setTextsSelected();
        }

        protected override void OnDeSelect()
        {
            setTextsSelected(false);
        }

        private void setTextsSelected(bool selected_ = true)
        {
            foreach (BaseButtonClass bc in _texts)
            {
                if (selected_) bc.Select();
                else bc.DeSelect();
            }
        }

        private void commonEnter(InputClass[] inputInstances_)
        {
            _inputInstances = inputInstances_;
            // Sized to the number of input instances, so each one has its own hold timer.
            heldStartTime = new float[inputInstances_.Length];
            hideArrows(false);
        }

        public void SoftEnter(InputClass[] input_)
        {
            commonEnter(input_);
            _softEnter = true;
        }

        public virtual void Enter(InputClass[] instances_)
        {
            commonEnter(instances_);
            _shouldUpdate = false;
            // While being edited, the number shows as selected and the labels as deselected; Exit
            // reverses both.
            _valueHolder.Select();
            setTextsSelected(false);
            _previousValue = _valueHolder.getValue();
            _softEnter = false;
            Debug.Log("enter counter class " + gameObject.name);
        }

        public void Exit()
        {
            commonExit();
            // Listeners run after input has been cleared, but before the number is deselected and
            // the labels reselected.
            OnExitCallback.Invoke(this);
            _shouldUpdate = false;
            _valueHolder.DeSelect();
            setTextsSelected();
        }

        public void SoftExit()
        {
            commonExit();
            // nothing else is done here
        }

        private void commonExit()
        {
            hideArrows();
            _inputInstances = null;
            heldStartTime = null;
        }

        private void hideArrows(bool hidden = true)
        {
            foreach (Image im in arrows)
            {
                // Hidden arrows are made fully transparent rather than deactivated.
                im.color = hidden ? new Color(0, 0, 0, 0) : Color.white;
            }
        }
        public void registerForExit(UnityAction<Enterable> a_)
        {
            OnExitCallback.AddListener(a_);
        }

        public void unRegisterForExit(UnityAction<Enterable> a_)
        {
            OnExitCallback.RemoveListener(a_);
        }
    }
}
