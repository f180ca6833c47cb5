/*
 * A button whose look comes from an Animator on itself or a child, driven by the bools
 * Highlighted, Normal and Hidden. OnAwake caches the animator, and the select and deselect hooks
 * inherited from BaseUIElementClass set the matching pair of bools.
 */
using UnityEngine;

namespace MyUI
{
    public class AnimatedImageButtonClass : BaseButtonClass
    {
        Animator _ani;
        [SerializeField] bool _debug = false;




        void setAnimatorReference()
        {
            _ani = GetComponentInChildren<Animator>();
            // With _debug on, each lookup prints the reference it found.
            if (_debug)
            {
                print(name + " just got their animator reference updated. Now it is: " + _ani);
            }
        }
        protected override void OnAwake()
        {
            base.OnAwake();
            setAnimatorReference();
        }
        protected override void OnSelect()
        {
            if (_debug)
            {
                print("animatedimagebutton " + name + " select");
            }
            base.OnSelect();
            _ani.SetBool("Highlighted", true);
            _ani.SetBool("Normal", false);
        }
        protected override void OnDeSelect()
        {
            if (_debug)
            {
                print("animatedimagebutton " + name + " deselect");
            }
            base.OnDeSelect();
            // If the cached reference is null here, the child animator is looked up again and the
            // bools are set on the new reference.
            try
            {
                _ani.SetBool("Highlighted", false);
                _ani.SetBool("Normal", true);
            }
            catch (System.NullReferenceException)
            {
                setAnimatorReference();
                _ani.SetBool("Highlighted", false);
                _ani.SetBool("Normal", true);
            }
        }
        /// <summary>
        /// Both Highlighted and Normal are cleared so that only Hidden decides the state.
        /// </summary>
        public override void hideButton(bool hidden_ = true)
        {
            _ani.SetBool("Highlighted", false);
            _ani.SetBool("Normal", false);
            _ani.SetBool("Hidden", hidden_);
        }
    }
}
