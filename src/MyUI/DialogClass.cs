using MyInput;
using UnityEngine;
using UnityEngine.Events;

namespace MyUI
{
    /// <summary>
    /// Modal confirmation box. It stays inactive until Enter, and its answer goes to the listener
    /// given in the last set call.
    /// </summary>
    public class DialogClass : MonoBehaviour, Enterable
    {
        [SerializeField]
        private TextButtonClass _cancelButton;
        [SerializeField]
        private TextButtonClass _confirmButton;
        [SerializeField]
        private TextClass _queryText;
        private bool _hasMultipleAnswers;
        private QueryAnswerMessage _answerMessage;
        private BaseUIElementClass _currentlySelected;
        private InputClass[] _inputInstances;
        /// <summary>
        /// True from Enter until Exit.
        /// </summary>
        public bool isDisplaying { get {
                return _inputInstances != null;
            } }
        private bool _waitOneFrame = false;
        private EnterableMessage _onExitMessage = new EnterableMessage();
        public class QueryAnswerMessage : UnityEvent<bool>
        {
        }

        private void Awake()
        {
            _confirmButton.registerForButtonPress(OnOk);
            _cancelButton.registerForButtonPress(OnCancel);
            // Runs after the button listeners are registered, so they are in place before the
            // dialog is hidden.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// sets a dialog that offers two choices
        /// </summary>
        /// <param name="onAnswer_">which function is called when
        /// a choice has been made</param>
        /// <param name="queryText_">query that's shown to player</param>
        /// <param name="okText_">text on Ok-button (true)</param>
        /// <param name="cancelText_">text on cancel-button (false)</param>
        public void set(UnityAction<bool> onAnswer_, string queryText_, string okText_, string cancelText_)
        {
            // The dialog is activated for setup and then deactivated again. A set call leaves it
            // inactive even if it was showing.
            gameObject.SetActive(true);
            _cancelButton.TextValue = cancelText_;
            setQuery(true);
            setCommon(onAnswer_, queryText_, okText_);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// sets a dialog that offers one choice
        /// </summary>
        /// <param name="onAnswer_">what is called when the one choice is made</param>
        /// <param name="queryText_">query that is shown to player</param>
        /// <param name="okText_">text on ok-button</param>
        public void set(UnityAction<bool> onAnswer_, string queryText_, string okText_)
        {
            gameObject.SetActive(true);
            setQuery(false);
            setCommon(onAnswer_, queryText_, okText_);
            gameObject.SetActive(false);
        }

        private void setCommon(UnityAction<bool> onAnswer_, string queryText_, string okText_)
        {
            // A new event each time, so only the most recent onAnswer_ listener gets the answer.
            _answerMessage = new QueryAnswerMessage();
            _answerMessage.AddListener(onAnswer_);
            _queryText.textValue = queryText_;
            _confirmButton.TextValue = okText_;
            BaseUIElementClass[] elements = GetComponentsInChildren<BaseUIElementClass>();
            foreach(BaseUIElementClass bc in elements)
            {
                // Each element gets the whole array, which presumably links it to its left and
                // right neighbours for navigation.
                bc.set(elements);
            }
            // Assumes the dialog has at least one element under it. The first one found starts out
            // selected.
            _currentlySelected = elements[0];
            _currentlySelected.Select();
        }

        private void setQuery(bool multipleChoices_)
        {
            var rectTransform = _confirmButton.GetComponent<RectTransform>();

            // placing the confirm button in the left third or the middle third
            rectTransform.anchorMin = new Vector2((multipleChoices_ ? (0) : (0.33333f)), 0);
            rectTransform.anchorMax = new Vector2((multipleChoices_ ? (0.33333f) : (0.66666f)), 0.35f);

            // resetting two offsets
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            // deactivating cancel button
            _cancelButton.gameObject.SetActive(multipleChoices_);
            _hasMultipleAnswers = multipleChoices_;
        }

        public void Enter(InputClass[] inputInstances_)
        {
            _inputInstances = inputInstances_;
            gameObject.SetActive(true);
            // Skips the frame on which the opening press may still count as pressed.
            _waitOneFrame = true;
        }
        
        public void Exit()
        {
            _inputInstances = null;
            _onExitMessage.Invoke(this);
            gameObject.SetActive(false);
            // Listeners are invoked before the highlight is cleared.
            _currentlySelected.DeSelect();
        }

        // Update is called once per frame
        private void Update()
        {
            // this is to make sure the player doesn't press "confirm" and
            // have it instantly registered as response "ok"
            if (_waitOneFrame)
            {
                _waitOneFrame = false;
                return;
            }

            // The null check is part of the loop condition because Exit inside the loop nulls the
            // array.
            for (int n = 0; _inputInstances != null && n < _inputInstances.Length; ++n)
            {
                if (_inputInstances[n].WasButtonPressed(Action.CONFIRM))
                {
                    Exit();
                    // Exit runs first and the answer callback second, so a callback that opens a
                    // new dialog finds this one already closed.
                    _currentlySelected.Press();
                }
                else if (_inputInstances[n].WasButtonPressed(Action.CANCEL))
                {
                    Exit();
                    // Cancel always answers false, even in a one-answer dialog.
                    OnCancel();
                }
                else if(_hasMultipleAnswers)
                {
                    if ((_inputInstances[n].WasButtonPressed(Action.MOVE_LEFT) || _inputInstances[n].WasButtonPressed(Button.DPAD_LEFT))
                        && _currentlySelected.left != null)
                    {
                        _currentlySelected.DeSelect();
                        _currentlySelected = _currentlySelected.left;
                        _currentlySelected.Select();
                    }
                    else if ((_inputInstances[n].WasButtonPressed(Action.MOVE_RIGHT) || _inputInstances[n].WasButtonPressed(Button.DPAD_RIGHT))
                        && _currentlySelected.right != null)
                    {
                        _currentlySelected.DeSelect();
                        _currentlySelected = _currentlySelected.right;
                        _currentlySelected.Select();
                    }
                }
            }
        }

        public void registerForExit(UnityAction<Enterable> a_)
        {
            _onExitMessage.AddListener(a_);
        }

        public void unRegisterForExit(UnityAction<Enterable> a_)
        {
            _onExitMessage.RemoveListener(a_);
        }
        /// <summary>
        /// the action performed when player presses ok-button in dialog box
        /// </summary>
        public void OnOk()
        {
            _answerMessage.Invoke(true);
        }

        /// <summary>
        /// the action performed when player presses cancel-button in dialog box
        /// </summary>
        public void OnCancel()
        {
            _answerMessage.Invoke(false);
        }
    }
}
