/*
 * The level editor's main menu: Enter takes the input instances, shows the menu and selects the
 * first button, and Update then polls every input for up/down moves, confirm and cancel. A confirm
 * presses the selected button, whose handler either acts on the editor or hides this menu and
 * passes the inputs to the save menu, the load menu or the discard-changes prompt. Those come back
 * through comeBackFromMenues or the confirm callbacks, which show this menu again. Exit raises the
 * exit event, hides the object and drops the inputs. set must supply the editor before the new,
 * load or exit handlers run.
 */
using UnityEngine;
using UnityEngine.Events;
using MyInput;
using MyUI;

namespace LevelEditor.Menu
{
    public class LevelEditorMenuClass : MonoBehaviour, Enterable
    {
        /// <summary>
        /// Raised by Exit with this menu as argument to every listener added through
        /// registerForExit.
        /// </summary>
        private EnterableMessage _exitMessage = new EnterableMessage();

        /// <summary>
        /// Its child BaseButtonClass components form the navigable list, in the order they are
        /// found.
        /// </summary>
        [SerializeField]
        private GameObject buttonHolder;
        /// <summary>
        /// When true, moving past either end wraps around; when false the move is refused with the
        /// denied sound.
        /// </summary>
        [SerializeField]
        private bool wrapButtons;

        /// <summary>
        /// One prompt serves both the new-level and the load-level discard questions, so only one
        /// can be open at a time.
        /// </summary>
        [SerializeField]
        private DialogClass _menuPrompt;

        private BaseButtonClass[] _buttons;
        /// <summary>
        /// Index into _buttons of the selected button; Enter resets it to 0.
        /// </summary>
        private int _currentButtonIndex;

        /// <summary>
        /// Set by Enter and cleared by Exit; while null, Update does nothing.
        /// </summary>
        private InputClass[] _inputInstances;

        private LevelEditorSaveMenuClass _saveMenu;
        private LoadLevelClass _loadMenu;

        private LevelEditorClass _editor;

        /// <summary>
        /// Controller index of the input that confirmed, stored before the press so button handlers
        /// can read it.
        /// </summary>
        private int _buttonPresserControllerIndex = 0;
        
        public void set(LevelEditorClass editor_) { _editor = editor_; }
        
        /// <summary>
        /// Runs before any Enter: collects the buttons, finds the save and load menus among the
        /// parent's children, and hides the load menu and then this menu so nothing shows until
        /// Enter.
        /// </summary>
        protected void Awake()
        {
            // get all buttons and set their data
            _buttons = buttonHolder.GetComponentsInChildren<BaseButtonClass>();

            foreach (BaseButtonClass button in _buttons)
                button.set(_buttons);


            // The no-argument GetComponentInChildren skips inactive objects, so the save and load
            // menus must be active when this runs.
            _saveMenu = transform.parent.GetComponentInChildren<LevelEditorSaveMenuClass>();
            _loadMenu = transform.parent.GetComponentInChildren<LoadLevelClass>();
            _loadMenu.gameObject.SetActive(false);

            gameObject.SetActive(false);
        }

        protected void Start()
        {
            // Only logs; the dirty checks and the exit handler still dereference _editor and will
            // throw.
            if(_editor == null )
            {
                Debug.LogError("editormenu does not have reference to editor. editormenu has not been set");
            }

        }

        protected void Update()
        {
            // The null test sits in the loop condition because Exit, called here or from a pressed
            // button, clears _inputInstances mid-loop and ends the loop.
            for (int i = 0; _inputInstances != null && i < _inputInstances.Length; i++)
            {
                //move down
                if (_inputInstances[i].WasButtonPressed(Action.MOVE_DOWN) || _inputInstances[i].WasButtonPressed(Button.DPAD_DOWN))
                {
                    // The else-if chain handles at most one action per input per frame, with down
                    // checked first.
                    selectButton(_currentButtonIndex + 1);
                }
                //move up
                else if (_inputInstances[i].WasButtonPressed(Action.MOVE_UP) || _inputInstances[i].WasButtonPressed(Button.DPAD_UP))
                {
                    selectButton(_currentButtonIndex - 1);
                }
                //press button
                else if (_inputInstances[i].WasButtonPressed(Action.CONFIRM))
                {
                    _buttonPresserControllerIndex = _inputInstances[i].controllerIndex;
                    _buttons[_currentButtonIndex].Press();
                }
                //back
                else if (_inputInstances[i].WasButtonPressed(Action.CANCEL) || _inputInstances[i].WasButtonPressed(Action.START))
                {
                    Exit();
                }
            }

        }

        /// <summary>
        /// Selects a button at a specific index if possible.
        /// </summary>
        /// <param name="index_">The index of the button to select.</param>
        /// <param name="silent_">If true, no sfxs will be played.</param>
        private void selectButton(int index_, bool silent_ = false)
        {
            // With four buttons and wrapping, index -1 becomes 3 and index 4 becomes 0; without
            // wrapping the out-of-range index is kept, it never equals the current index, so the
            // denied branch below is reached.
            bool indexTooLowFlag = (index_ < 0), indexTooHighFlag = (index_ >= _buttons.Length), denyFlag = false;

            //check if the index is outside array
            if (indexTooLowFlag || indexTooHighFlag)
            {
                //wrap if wanted
                if (wrapButtons)
                {
                    if (indexTooLowFlag)
                    {
                        index_ += _buttons.Length;
                    }
                    else if (indexTooHighFlag)
                    {
                        index_ -= _buttons.Length;
                    }
                }
                //deny if no wrap
                else
                {
                    denyFlag = true;
                }
            }

            //if wanted button is not already selected
            if (index_ != _currentButtonIndex)
            {
                //if the action is not denied
                if (!denyFlag)
                {
                    //set old button to unselected and play sfx
                    _buttons[_currentButtonIndex].DeSelect();
                    _currentButtonIndex = index_;

                    //set new button to selected and play sfx
                    _buttons[_currentButtonIndex].Select();


                    // silent_ suppresses only the sound; the selection still changes.
                    if (!silent_)
                        AudioManager.instance.playSound(UISoundPlayer.navigationSound); //navigate sfx
                }
                else
                {
                    if (!silent_)
                        AudioManager.instance.playSound(UISoundPlayer.deniedSound); //denied sfx
                }

            }
        }

        /// <summary>
        /// Always restarts at the first button, so at least one button must exist.
        /// </summary>
        public void Enter(MyInput.InputClass[] inputInstances_)
        {
            _inputInstances = inputInstances_;
            gameObject.SetActive(true);
            _currentButtonIndex = 0;
            _buttons[0].Select();
        }

        public void Exit()
        {
            // Deselects before raising the exit event so listeners see the menu with no button
            // selected.
            _buttons[_currentButtonIndex].DeSelect();
 
            _exitMessage.Invoke(this);
            gameObject.SetActive(false);
            _inputInstances = null;
        }

        public void registerForExit(UnityAction<Enterable> a_)
        {
            _exitMessage.AddListener(a_);
        }

        public void unRegisterForExit(UnityAction<Enterable> a_)
        {
            _exitMessage.RemoveListener(a_);
        }

        /// <summary>
        /// Exit-event callback of the save and load menus; it removes itself first so repeated
        /// visits don't stack listeners. The save menu hides itself in its own Exit, while the load
        /// menu is hidden here.
        /// </summary>
        public void comeBackFromMenues(Enterable previousMenu_)
        {
            //unregister from prev menu
            previousMenu_.unRegisterForExit(comeBackFromMenues);
            
            //hide load menu if coming back from it
            if (previousMenu_ is LoadLevelClass)
            {
                (previousMenu_ as LoadLevelClass).gameObject.SetActive(false);
            }
            gameObject.SetActive(true);
            
        }
        
        public void OnResumeButtonPressed()
        {
            Exit();
        }

        /// <summary>
        /// Re-enables this component; the answer is ignored.
        /// </summary>
        void OnTestLevelDeniedReturn(bool value_)
        {
            this.enabled = true;
         
        }
        
        /// <summary>
        /// With unsaved changes the prompt takes over input and its answer arrives in
        /// OnNewLevelConfirm; otherwise the level is reset and the menu closes right away.
        /// </summary>
        public void OnNewLevelButtonPressed()
        {
            if (_editor.isDirty)
            {
                //create dialog
                _menuPrompt.gameObject.SetActive(true);
                _menuPrompt.set(OnNewLevelConfirm, "Are you sure you want to discard changes?", "yes", "no");
                _menuPrompt.Enter(_inputInstances);

                gameObject.SetActive(false);
            }
            else
            {
                _editor.newLevel();
                Exit();
            }
        }

       

        /// <summary>
        /// No dirty check is needed for saving; the save menu gets the inputs and reports back
        /// through comeBackFromMenues.
        /// </summary>
        public void OnSaveLevelButtonPressed()
        {
            gameObject.SetActive(false);
            _saveMenu.Enter(_inputInstances);

            _saveMenu.registerForExit(comeBackFromMenues);
            
        }

        /// <summary>
        /// Same prompt flow as a new level, except a yes leads to the load menu, which reports back
        /// through comeBackFromMenues.
        /// </summary>
        public void OnLoadLevelButtonPressed()
        {
            //show dialog if dirty
            if (_editor.isDirty)
            {
                //create dialog
                _menuPrompt.gameObject.SetActive(true);
                _menuPrompt.set(OnLoadLevelConfirm, "Are you sure you want to discard changes?", "yes", "no");
                _menuPrompt.Enter(_inputInstances);

                gameObject.SetActive(false);
            }
            else
            {
                _loadMenu.gameObject.SetActive(true);
                _loadMenu.Enter(_inputInstances);
                _loadMenu.registerForExit(comeBackFromMenues);

                gameObject.SetActive(false);
            }
        }

        public void OnExitButtonPressed()
        {
            _editor.ExitEditor();
        }

       

        /// <summary>
        /// OnQueryReturn first closes the prompt and shows this menu; on yes, Exit hides it again
        /// and raises the exit event before the editor resets the level.
        /// </summary>
        void OnNewLevelConfirm(bool confirm_)
        {
            OnQueryReturn(confirm_);

            if(confirm_)
            {
                Debug.Log("new level yes");
                Exit();
         
                _editor.newLevel();
            }
        }

        /// <summary>
        /// On yes, the menu just shown by OnQueryReturn is hidden again once the load menu has the
        /// inputs; on no the player stays on this menu.
        /// </summary>
        void OnLoadLevelConfirm(bool confirm_)
        {
            OnQueryReturn(confirm_);

            if (confirm_)
            {
                _loadMenu.gameObject.SetActive(true);
                _loadMenu.Enter(_inputInstances);
                _loadMenu.registerForExit(comeBackFromMenues);

                gameObject.SetActive(false);
            }
        }

      

        /// <summary>
        /// The answer is not used; the prompt is hidden before its Exit runs, and this menu is
        /// shown again.
        /// </summary>
        void OnQueryReturn(bool answer_)
        {
            _menuPrompt.gameObject.SetActive(false);
            _menuPrompt.Exit();

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Loads the chosen level into the editor, then closes this menu and raises its exit event.
        /// </summary>
        public void OnLoadLevelReturn(LevelClass level_)
        {
            //load level from here
            _editor.LoadLevel(level_);
            //exit menu
            Exit();
        }
        
    }
}
