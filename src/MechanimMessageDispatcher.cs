using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sits on an animator state and passes its enter and exit on as events, so that a MonoBehaviour
/// (found through Animator.GetBehaviour) can listen to them.
/// </summary>
public class MechanimMessageDispatcher : StateMachineBehaviour
{
    public class StateEvent : UnityEvent<Animator, AnimatorStateInfo, int> { }

    private StateEvent _onStateEnter = new StateEvent();
    private StateEvent _onStateExit = new StateEvent();

    public StateEvent OnStateEnterCallBack { get { return _onStateEnter; } }
    public StateEvent OnStateExitCallBack { get { return _onStateExit; } }

    public override void OnStateEnter(Animator animator_, AnimatorStateInfo stateInfo_, int layerIndex_)
    {
        _onStateEnter.Invoke(animator_, stateInfo_, layerIndex_);
    }

    public override void OnStateExit(Animator animator_, AnimatorStateInfo stateInfo_, int layerIndex_)
    {
        _onStateExit.Invoke(animator_, stateInfo_, layerIndex_);
    }
}
