/*
 * A base for selectable menu elements. set finds the nearest other element in each of four
 * directions from world positions, and Select, DeSelect and Press update state and forward to
 * virtual hooks. Awake, Start, Update and LateUpdate forward to On* hooks, and LateUpdate logs an
 * error every frame until set has run.
 */
using UnityEngine;
using System.Linq;

namespace MyUI
{
    /// <summary>
    /// All ui elements that are selectable need to have this component.
    /// When THIS element is set, the nearest other element in each direction becomes its neighbour.
    /// The 4 values define the path for the selector.
    /// </summary>
    public abstract class BaseUIElementClass : MonoBehaviour, Selectable
    {
        /// <summary>
        /// These are assigned only by set, and become null when no element lies in that direction.
        /// </summary>
        [SerializeField] public BaseUIElementClass left { get; private set; }
        [SerializeField] public BaseUIElementClass up { get; private set; }
        [SerializeField] public BaseUIElementClass down { get; private set; }
        [SerializeField] public BaseUIElementClass right { get; private set; }
        public bool isSelected { get; private set; } = false;


        bool _hasBeenSet = false;


        private void Awake()
        {
            OnAwake();
        }
        protected virtual void OnAwake()
        {

        }


        /// <summary>
        /// Passing null only marks the element as set and keeps the neighbours it already had.
        /// Example: for an element at (0,0) with candidates (2,1) and (3,0), both lie within 45
        /// degrees of right, and the squared distances 5 and 9 make (2,1) the right neighbour.
        /// </summary>
        public void set(params BaseUIElementClass[] allUIElements_)
        {
            //no other elements have been given. Only the local element itself.
            if(allUIElements_ == null)
            {
                _hasBeenSet = true;
                return;
            }
            // Except also removes duplicate entries, since it returns distinct elements.
            allUIElements_ = allUIElements_.Except(new BaseUIElementClass[] { this }).ToArray();
            _hasBeenSet = true;
            BaseUIElementClass best;

            BaseUIElementClass[] _left = getInDirection(Vector3.left, allUIElements_);
            if (_left.Length >= 1)
            {
                best = _left[0];
                for (int i = 0; i < _left.Length; i++)
                {
                    // Squared distance orders the candidates the same way as distance does,
                    // without a square root.
                    if ((_left[i].transform.position - transform.position).sqrMagnitude < (best.transform.position - transform.position).sqrMagnitude)
                    {
                        best = _left[i];
                    }
                }
                left = best;
            }
            else
            {
                left = null;
            }



            BaseUIElementClass[] _down = getInDirection(Vector3.down, allUIElements_);
            if (_down.Length >= 1)
            {
                best = _down[0];
                for (int i = 0; i < _down.Length; i++)
                {
                    if ((_down[i].transform.position - transform.position).sqrMagnitude < (best.transform.position - transform.position).sqrMagnitude)
                    {
                        best = _down[i];
                    }
                }
                down = best;
            }
            else
            {
                down = null;
            }



            BaseUIElementClass[] _right = getInDirection(Vector3.right, allUIElements_);
            if (_right.Length >= 1)
            {
                best = _right[0];
                for (int i = 0; i < _right.Length; i++)
                {
                    if ((_right[i].transform.position - transform.position).sqrMagnitude < (best.transform.position - transform.position).sqrMagnitude)
                    {
                        best = _right[i];
                    }
                }
                right = best;
            }
            else
            {
                right = null;
            }



            BaseUIElementClass[] _up = getInDirection(Vector3.up, allUIElements_);
            if (_up.Length >= 1)
            {
                best = _up[0];
                for (int i = 0; i < _up.Length; i++)
                {
                    if ((_up[i].transform.position - transform.position).sqrMagnitude < (best.transform.position - transform.position).sqrMagnitude)
                    {
                        best = _up[i];
                    }
                }
                up = best;
            }
            else
            {
                up = null;
            }

            OnSet();
        }

        protected virtual void OnSet()
        {

        }


        /// <summary>
        /// Vector3.Angle is in degrees and uses the full world offset, including z. An item at
        /// exactly 45 degrees belongs to neither adjacent direction.
        /// </summary>
        private BaseUIElementClass[] getInDirection(Vector3 direction_, BaseUIElementClass[] items_)
        {
            return items_.Where(x => Vector3.Angle(x.transform.position - transform.position, direction_) < 45).ToArray();
        }

        // Start is called before the first frame update
        void Start()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {

        }

        // Update is called once per frame
        void Update()
        {
            OnUpdate();

        }
        protected virtual void OnUpdate()
        {

        }

        /// <summary>
        /// An element that set never reached logs this error every frame.
        /// </summary>
        private void LateUpdate()
        {

            if (!_hasBeenSet)
            {
                Debug.LogError("this ui element has not been set "+name);
            }
            OnLateUpdate();
        }

        protected virtual void OnLateUpdate()
        {

        }

        protected virtual void OnValidate()
        {
        }


        public void Select()
        {
            isSelected = true;
            OnSelect();
        }
        protected virtual void OnSelect()
        {

        }

        public void DeSelect()
        {
            isSelected = false;
            OnDeSelect();
        }
        protected virtual void OnDeSelect()
        {

        }

        /// <summary>
        /// Select or DeSelect is called only when the state changes, so repeated calls with the
        /// same value do not rerun the hooks.
        /// </summary>
        public void SetSelected(bool selected_)
        {
            if (isSelected != selected_)
            {
                if (selected_)
                {
                    this.Select();
                }
                else
                {
                    DeSelect();
                }
            }
        }

        public void Press()
        {
            OnPress();
        }
        protected virtual void OnPress()
        {

        }
    }
}
