// Stand-in for Unity's engine (core): Animator, AnimatorStateInfo and StateMachineBehaviour. There is
// no animation and no state machine: the Animator holds its bool and float parameters and speed, which
// the game and the player's show read; triggers fire nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        internal Dictionary<string, float> _floats = new Dictionary<string, float>();

        public float speed { get; set; } = 1f;

        // Initialised while its object is active.
        public bool isInitialized
        {
            get { return !_destroyed && _gameObject.activeInHierarchy; }
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }

        // No state machine, so no behaviours on its states.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }

        // Instantiate: the clone holds the same parameters.
        internal void copyFrom(Animator original)
        {
            speed = original.speed;
            _bools = new Dictionary<string, bool>(original._bools);
            _floats = new Dictionary<string, float>(original._floats);
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
