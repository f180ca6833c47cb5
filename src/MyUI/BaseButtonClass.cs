/*
 * Adds press callbacks to a selectable element. OnPress is sealed, so every press runs the base
 * hook and then invokes onPressCallbacks, which code can extend through registerForButtonPress.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MyUI
{
    public abstract class BaseButtonClass : BaseUIElementClass
    {
        [SerializeField] public UnityEvent onPressCallbacks;

        public abstract void hideButton(bool hidden_ = true);

        public void registerForButtonPress(UnityEngine.Events.UnityAction func_)
        {
            onPressCallbacks.AddListener(func_);
        }
        public void deRegisterForButtonPress(UnityEngine.Events.UnityAction func_)
        {
            onPressCallbacks.RemoveListener(func_);
        }

        protected override sealed void OnPress()
        {
            base.OnPress();
            onPressCallbacks.Invoke();
        }
    }
}
