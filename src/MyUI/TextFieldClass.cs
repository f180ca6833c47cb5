/*
 * Provides an editable text field that the surrounding UI can enter and exit. Enter remembers the
 * current text, records the controllers to listen to and swaps the normal background for the
 * selected one. While _inputInstances is non-null, OnGUI appends typed characters and handles
 * Return and Backspace, and OnUpdate lets a controller confirm or cancel. Exit notifies registered
 * listeners with this field, restores the backgrounds and stops input by clearing _inputInstances.
 */
using UnityEngine;
using UnityEngine.UI;
using MyInput;

namespace MyUI
{
    public class TextFieldClass : BaseUIElementClass, Enterable
    {
        [SerializeField]
        private Image _selectedBackground = null;
        [SerializeField]
        private Image _normalBackground = null;

        [SerializeField]
        private BaseButtonClass _selectText;
        [SerializeField]
        private TextClass _inputField = null;
        
        /// <summary>
        /// Non-null only between Enter and Exit; it doubles as the flag that the field is being
        /// edited.
        /// </summary>
        private InputClass[] _inputInstances = null;
        
        /// <summary>
        /// Text at the moment of Enter, written back when a controller cancels.
        /// </summary>
        private string _valueOnEnter = null;

        public string textValue{ get{return _inputField.textValue;} private set{_inputField.textValue = value;}}


        /// <summary>
        /// White with zero alpha, used to hide whichever background is not in use.
        /// </summary>
        Color transparent = new Color(1f,1f,1f,0f);
        private EnterableMessage _exitMessage = new EnterableMessage();



        public void setText(string text_)
        {
            textValue = text_;
        }
        
        protected override void OnAwake()
        {
            _inputField.DeSelect();

            _selectedBackground.color = transparent;
            _normalBackground.color = Color.white;
            
            _selectText.set(new BaseUIElementClass[]{_selectText});

            base.OnAwake();
        }


        /// <summary>
        /// Enter clears this, so the first OnUpdate afterwards only sets it and returns; a confirm
        /// or cancel press still registered in the entering frame therefore cannot exit the field
        /// at once. That skipped frame also skips base.OnUpdate.
        /// </summary>
        private bool _shouldUpdate = false;
        protected override void OnUpdate()
        {
            if(!_shouldUpdate)
            {
                _shouldUpdate = true;
                return;
            }

            base.OnUpdate();

            if(_inputInstances!=null)
            {
                // The null test is repeated inside the loop because Exit clears _inputInstances,
                // which ends the loop after the first controller that exits.
                for(int i = 0; _inputInstances!=null &&  i < _inputInstances.Length; i++)
                {
                    if(_inputInstances[i].WasButtonPressed(Action.CANCEL))
                    {
                        // Cancel puts back the text saved by Enter before leaving, e.g. typing
                        // "ab" onto "x" and then cancelling restores "x".
                        textValue = _valueOnEnter;
                        Exit();
                    }
                    else if(_inputInstances[i].WasButtonPressed(Action.CONFIRM))
                    {
                        Exit();
                    }
                }
            }

        }//end Method Update

        private void OnGUI()
        {   
            if(_inputInstances != null)
            {
                if (Event.current.isKey && Event.current.type == EventType.keyDown)
                {
                    if(Event.current.keyCode == KeyCode.Return)
                    {
                        Exit();
                    }
                    else if(Event.current.keyCode == KeyCode.Backspace && textValue.Length > 0)
                    {
                        // Backspace only acts when there is text, e.g. "abc" becomes "ab"; keys
                        // with no character, such as arrows, fall through and change nothing.
                        textValue = textValue.Remove(textValue.Length-1);
                    }
                    else if(Event.current.character != 0)
                    {
                        textValue += Event.current.character;
                    }
                }
            }
        }

        protected override void OnSelect()
        {
            _selectText.Select();
            base.OnSelect();
        }

        protected override void OnDeSelect()
        {
            _selectText.DeSelect();
            base.OnDeSelect();
        }

        //--Enterable implementation---------------------------------

        public void Enter(InputClass[] inputInstances_)
        {
            _valueOnEnter = textValue;
            _inputInstances = inputInstances_;
            _selectedBackground.color = Color.white;
            _normalBackground.color = transparent;
            _shouldUpdate = false;
        }

        public void Exit()
        {
            Debug.Log("textfieldExit");
            _exitMessage.Invoke(this);
            _selectedBackground.color = transparent;
            _normalBackground.color = Color.white;
            _inputInstances = null;
        }
        
        public void registerForExit(UnityEngine.Events.UnityAction<Enterable> a_)
        {
            _exitMessage.AddListener(a_);
        }

        public void unRegisterForExit(UnityEngine.Events.UnityAction<Enterable> a_)
        {
            _exitMessage.RemoveListener(a_);
        }

    }//end Class TextfieldClass
}//end Namespace MyUI
