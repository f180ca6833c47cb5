/*
 * Shows a float as a row of digit sprites, rounded to a whole number and right-aligned across
 * _imageHolders, with selection shown through animator bools. The ten digit sprites are loaded
 * once from Resources into a static array shared by every instance. The load happens in Awake or,
 * if the display is updated earlier, from the exception handler in updateDisplay.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace MyUI
{
    public class NumberHolderClass : MonoBehaviour, Selectable
    {
        [SerializeField]
        private float _currentValue;
        [SerializeField]
        private Image[] _imageHolders;
        [SerializeField]
        private Animator _ani;
        
        /// <summary>
        /// Entry n holds the sprite for digit n; null until the first load.
        /// </summary>
        private static Sprite[] numbers = null;

        private static void loadNumbers()
        {
            numbers = new Sprite[10];
            for(int n = 0; n < numbers.Length; ++n)
            {
                numbers[n] = Resources.Load<Sprite>("uiNumbers/2DSprite/number_" + n);
            }
            // A single missing sprite stops loading with an exception, leaving the array partly
            // filled.
            if (numbers.Count(x => x == null) > 0)
            {
                throw new System.NotImplementedException("didn't load images for numberholder properly");
            }
        }

        public bool isSelected { get; protected set; }

        public void setValue(float value)
        {
            _currentValue = value;
            updateDisplay();
        }

		public void increaseValue(float toAdd)
		{
			// Zero or negative amounts are ignored, so the shake animation only plays on an actual
			// increase.
			if(toAdd <= 0f)return;
			setValue(getValue() + toAdd);
			_ani.SetTrigger("ScoreShake");
		}

        public float getValue()
        {
            return _currentValue;
        }

        protected virtual void updateDisplay()
        {
            try
            {
                var digits = MyExtensionMethods.numberAsArray((uint)Mathf.RoundToInt(_currentValue));
                // When the number has more digits than there are holders, the surplus leading
                // digits are dropped.
                int digitCount = Mathf.Min(digits.Length, _imageHolders.Length);


                for (int n = 0; n < digitCount; ++n)
                {
                    // Digits are filled from the right. With three digits and five holders,
                    // holders 4, 3 and 2 get the last, middle and first digit, and the next loop
                    // disables holders 1 and 0.
                    _imageHolders[_imageHolders.Length - n - 1].sprite = numbers[digits[digits.Length - n - 1]];
                    _imageHolders[_imageHolders.Length - n - 1].enabled = true;
                }

                for (int n = digitCount; n < _imageHolders.Length; ++n)
                {
                    _imageHolders[_imageHolders.Length - n - 1].enabled = false;
                }
            }
            catch(System.NullReferenceException e)
            {
                // A null sprite table means the display was updated before any Awake ran, so the
                // sprites are loaded and the update retried; other null references are logged and
                // rethrown.
                if (numbers == null)
                {
                    loadNumbers();
                    updateDisplay();
                    Debug.LogWarning("I'm not sure this solution is good, but it should at least work");
                }
                else
                {
                    if (_imageHolders == null)
                    {
                        Debug.LogWarning("imageholders is null here, that's bad");
                    }
                    else if (_imageHolders.Contains(null))
                    {
                        Debug.LogWarning("an object in imageholders is null, that's really bad. object name path: " + gameObject.getNameChain());
                    }
                    throw e;
                }
                MonoBehaviour.print("exception in updatedisplay in numberholderclass. imageholders: " + _imageHolders + ", numbers: " + numbers);
            }
        }

        // Use this for initialization
        private void Awake()
        {
            if (numbers == null) loadNumbers();
        }

        public virtual void Select()
        {
            isSelected = true;
            resetAnimatorState();
            _ani.SetBool("Highlighted", true);
        }

        public virtual void DeSelect()
        {
            isSelected = false;
            resetAnimatorState();
            _ani.SetBool("Normal", true);
        }

        public void SetSelected(bool selected_)
        {
            if (selected_) Select();
            else DeSelect();
        }

        /// <summary>
        /// Both bools are cleared first, so at most one of Highlighted and Normal is true at a
        /// time.
        /// </summary>
        private void resetAnimatorState()
        {
            _ani.SetBool("Highlighted", false);
            _ani.SetBool("Normal", false);
        }
    }
}
