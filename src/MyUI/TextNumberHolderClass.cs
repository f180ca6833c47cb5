/*
 * Shows the number held by NumberHolderClass as text in a TextClass label, converting it with
 * default string formatting, and mirrors Select and DeSelect onto that label.
 */
using UnityEngine;


namespace MyUI
{
    public class TextNumberHolderClass : NumberHolderClass
    {
        [SerializeField]
        private TextClass _valueHolder;

        protected override void updateDisplay()
        {
            _valueHolder.textValue = ""+getValue();
        }

        public override void DeSelect()
        {   
            isSelected = false;
            _valueHolder.DeSelect();
        }

        public override void Select()
        {
            isSelected = true;
            _valueHolder.Select();
        }


    }//end Class TextNumberHolderClass
}//end UI Namespace
