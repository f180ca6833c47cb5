/*
 * Shows inventory items through animators. Each powerup type has an animator whose child renderers
 * are hidden or shown, and a separate nootball animator is driven by its own bool. Each trigger
 * first clears everything, then sets the chosen animator's bool and shows its renderers. `_hidden`
 * records the visibility last set for each type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopupAnimationControl : MonoBehaviour
{
    [SerializeField]
    private Animator _nootballAni;
    [SerializeField]
    private MyCollections.PowerupAnimatorPair[] _animators;

    private string animatorBoolName = "InInventory";

    private Dictionary<BasePowerupClass.PowerupType, bool> _hidden = new Dictionary<BasePowerupClass.PowerupType, bool>();




    private void Start()
    {
        foreach (var item in _animators)
        {
            // A powerup type listed twice in `_animators` makes `Add` throw here.
            _hidden.Add(item.first, false);
            hideAnimation(item);
        }
    }

    public void triggerAnimation(BasePowerupClass.PowerupType powerup_)
    {
        clearInventory();
        // A type with no animator entry leaves everything cleared and shows nothing.
        var animatorPair = _animators.FirstOrDefault(x => x.first == powerup_);
        if (animatorPair != null)
        {
            hideAnimation(animatorPair, false);
            animatorPair.second.SetBool(animatorBoolName, true);// param name is bool
        }
    }

    public void triggerNootballAnimation()
    {
        clearInventory();
        _nootballAni.SetBool("hasNootball", true);
    }

    public void clearInventory()
    {
        foreach (var animator in _animators)
        {
            // Animators not yet initialized are left as they are, neither reset nor hidden.
            if (animator.second.isInitialized)
            {
                animator.second.SetBool(animatorBoolName, false);// param name is bool
                hideAnimation(animator);
            }
        }
        _nootballAni.SetBool("hasNootball", false);
    }

    private void hideAnimation(MyCollections.PowerupAnimatorPair pair_, bool hidden_ = true)
    {

        var animator = pair_.second;

        // Visibility is toggled by enabling or disabling every renderer under the animator, not by
        // deactivating the object.
        foreach (var item in animator.GetComponentsInChildren<Renderer>())
        {   //horrible hack to hide a "detached mesh shadow mesh" 
            item.enabled = !hidden_;
        }
        _hidden[pair_.first] = hidden_;
    }

}
