/*
 * Button whose look is a child Image found in OnAwake. When selected, the image fills its rect and
 * takes _selectedColor; when deselected, it is inset 10 units on each side and takes
 * _deSelectedColor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyUI
{
    public class ImageButtonClass : BaseButtonClass
    {
        private Image _buttonImage;
        [SerializeField]
        private Color _selectedColor;
        [SerializeField]
        private Color _deSelectedColor;

        public void setImage(Sprite spr_)
        {
            _buttonImage.sprite = spr_;
        }

        private void loadImageComp()
        {
            _buttonImage = GetComponentInChildren<Image>();
        }
        protected override void OnAwake()
        {
            loadImageComp();
            base.OnAwake();
        }

        protected override void OnSelect()
        {
            setSelected();
            base.OnSelect();
        }

        protected override void OnValidate()
        {
            base.OnValidate();
        }

        /// <summary>
        /// DeSelect can arrive before OnAwake has found the image; in that case the image is looked
        /// up and the normal look applied, while any other null reference is thrown again.
        /// </summary>
        protected override void OnDeSelect()
        {
            try
            {
                setNormal();
            }
            catch (System.NullReferenceException e)
            {
                if (_buttonImage == null)
                {
                    loadImageComp();
                    setNormal();
                }
                else
                {
                    throw e;
                }
            }

            base.OnDeSelect();
        }

        public override void hideButton(bool hidden_ = true)
        {
            // Hides the image's own game object, not the button's.
            _buttonImage.gameObject.SetActive(!hidden_);
        }

        private void setNormal()
        {
            var rectTransform = _buttonImage.GetComponent<RectTransform>();

            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            // The 10-unit inset, against the zero offsets in setSelected, is what makes a selected
            // button look larger.
            rectTransform.offsetMin = new Vector2(10, 10);
            rectTransform.offsetMax = new Vector2(-10, -10);
            _buttonImage.color = _deSelectedColor;
        }

        private void setSelected()
        {
            var rectTransform = _buttonImage.GetComponent<RectTransform>();

            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            _buttonImage.color = _selectedColor;
        }
    }
}
