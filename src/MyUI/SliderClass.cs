/*
 * Fill bar whose fillAmount is the slider value, kept between 0 and 1, with selection forwarded to
 * a separate text element.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyUI
{
    public class SliderClass : BaseUIElementClass
    {
        [SerializeField]
        private Image sliderBar;
        [SerializeField]
        private BaseUIElementClass _text;
        [SerializeField]
        private float sliderSpeed;

        private void updateValue(float newValue_)
        {
            sliderBar.fillAmount = Mathf.Clamp(newValue_, 0f, 1f);
        }

        public void lowerValue()
        {
            // Each call moves the fill by sliderSpeed times the fixed timestep, for example 0.5 ×
            // 0.02 = 0.01 of the bar, clamped at the ends.
            updateValue(sliderBar.fillAmount - sliderSpeed * Time.fixedDeltaTime);
        }

        public void raiseValue()
        {
            updateValue(sliderBar.fillAmount + sliderSpeed * Time.fixedDeltaTime);
        }

        public float currentValue
        {
            get { return sliderBar.fillAmount; }
            // Values outside 0 to 1 are clamped rather than rejected.
            set { updateValue(value); }
        }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnStart()
        {
            base.OnStart();
            _text.DeSelect();
        }

        protected override void OnSelect()
        {
            _text.Select();
        }

        protected override void OnDeSelect()
        {
            _text.DeSelect();
        }
    }
}
