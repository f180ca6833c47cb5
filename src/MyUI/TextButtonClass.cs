/*
 * Button whose look is a child TextClass found in OnAwake; selection, hiding and the text value
 * all forward to it, so TextValue only works after OnAwake has run.
 */
using UnityEngine;

namespace MyUI
{
    public class TextButtonClass : BaseButtonClass
    {
        private TextClass _text;

        public string TextValue
        {
            get { return _text.textValue; }
            set { _text.textValue = value; }
        }
		
		public TextClass TextValueHolder { get { return _text; } }

        protected override void OnAwake()
        {
            base.OnAwake();
            _text = GetComponentInChildren<TextClass>();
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

        public override void hideButton(bool hidden_ = true)
        {
            _text.hideText(hidden_);
        }
    }
}
