// Stand-in for Unity's engine (core): Animator, AnimatorStateInfo and StateMachineBehaviour. There is
// no animation: the Animator holds its parameters (bool, float, int, trigger) and speed, which the
// player shows and tests read. Triggers stay set until ResetTrigger, as no transition consumes them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        internal Dictionary<string, float> _floats = new Dictionary<string, float>();
        internal Dictionary<string, int> _ints = new Dictionary<string, int>();
        internal HashSet<string> _triggers = new HashSet<string>();
        internal List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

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
            _triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        // Stand-in: whether the trigger was set (and not reset).
        public bool GetTrigger(string name)
        {
            return _triggers.Contains(name);
        }

        // Stand-in: the parameters as "name=value", for the player's show.
        public string[] GetParameterTexts()
        {
            List<string> texts = new List<string>();
            foreach (KeyValuePair<string, bool> p in _bools) texts.Add(p.Key + "=" + p.Value);
            foreach (KeyValuePair<string, float> p in _floats) texts.Add(p.Key + "=" + p.Value);
            foreach (KeyValuePair<string, int> p in _ints) texts.Add(p.Key + "=" + p.Value);
            foreach (string t in _triggers) texts.Add(t + "=trigger");
            return texts.ToArray();
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour behaviour in _behaviours)
            {
                if (behaviour is T found) return found;
            }
            return null;
        }

        // Instantiate: the clone holds the same parameters and its own copies of the behaviours.
        internal void copyFrom(Animator original, Cloner cloner)
        {
            speed = original.speed;
            _bools = new Dictionary<string, bool>(original._bools);
            _floats = new Dictionary<string, float>(original._floats);
            _ints = new Dictionary<string, int>(original._ints);
            _triggers = new HashSet<string>(original._triggers);
            _behaviours = new List<StateMachineBehaviour>();
            foreach (StateMachineBehaviour behaviour in original._behaviours)
            {
                _behaviours.Add((StateMachineBehaviour)cloner.cloneScriptableObject(behaviour, true));
            }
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
