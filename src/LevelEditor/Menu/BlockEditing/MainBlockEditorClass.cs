/*
 * Hosts the block editor menu. It picks the child editor that accepts a block, builds the list of
 * selectable UI elements, and then handles gamepad navigation, confirm and cancel while it is
 * entered. Calls must run set(block), then Enter(inputs), and finally Exit, which hides everything
 * and notifies listeners registered through registerForExit. Pressing confirm on an element that
 * is itself Enterable hands input to it and disables this menu and the current editor until
 * OnCounterReturn re-enables them. Apply writes the editor's values to the block before exiting;
 * Cancel exits without writing.
 */
using System.Linq;
using UnityEngine;
using LevelEditor.Menu.BlockEditing.Internal;
using MyUI;
using MyInput;
using UnityEngine.Events;

namespace LevelEditor.Menu.BlockEditing
{
    public class MainBlockEditorClass : MonoBehaviour, Enterable
    {

        [SerializeField]
        private RectTransform _mainBlockEditorButtonHolder;

        private InputClass[] _inputInstances;
        public InputClass[] InputInstances
        {
            get
            {
                return _inputInstances;
            }
        }
    
        /// <summary>
        /// Set on Enter and on returning from a child element, so that the next Update does nothing
        /// and input from the handoff frame is not handled here too.
        /// </summary>
        private bool _waitOneFrame;
    
        private BaseBlockEditorClass[] _editors;

        private BaseBlockEditorClass _currentEditor;
        private BaseUIElementClass[] _uiElements;
        private BaseUIElementClass _currentlySelected;


        private EnterableMessage _exitMessage = new EnterableMessage();

        // Use this for initialization
        void Start()
        {
            // Editors are collected while still active and then hidden; one is shown again only
            // when set chooses it.
            _editors = GetComponentsInChildren<BaseBlockEditorClass>();
            foreach(BaseBlockEditorClass editor in _editors)
            {
                editor.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
            // Editors are initialized one fixed timestep later rather than in this Start.
            Invoke("doInitialize", Time.fixedDeltaTime);
        }

        void doInitialize()
        {
            foreach(BaseBlockEditorClass editor in _editors)
            {
                editor.Initialize();
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_waitOneFrame)
            {
                _waitOneFrame = false;
                return;
            }
            handleNavigation();
            foreach (InputClass inputInstance  in InputInstances)
            {
                if (inputInstance.WasButtonPressed(Action.CANCEL))
                {
                    Exit();
                } else if (inputInstance.WasButtonPressed(Action.CONFIRM))
                {
                    // Every confirm press calls Press; only Enterable elements also take over
                    // input.
                    _currentlySelected.Press();
                    Enterable enterableUIElement = _currentlySelected as Enterable;
                    if (enterableUIElement != null){
                                enterableUIElement.registerForExit(OnCounterReturn);
                        enterableUIElement.Enter(InputInstances);
                        enabled = false;
                        _currentEditor.enabled = false;
                    }
                }
            }

        }

        public void OnCounterReturn(Enterable e_){
            enabled = true;
            _currentEditor.enabled = true;
            _waitOneFrame = true;
        }

        /// <summary>
        /// Each input instance may move the selection one step along the element's neighbour links.
        /// Select and DeSelect are called only if some move happened and no move hit a missing
        /// neighbour.
        /// </summary>
        public void handleNavigation()
        {
            BaseUIElementClass oldCurrentSelection = _currentlySelected;
            bool stickMoveDetected = false;
            bool hasStuck = false;
            foreach (InputClass instance in InputInstances)
            {
                if (instance.WasButtonPressed(Action.MOVE_DOWN) || instance.WasButtonPressed(Button.DPAD_DOWN))
                {
                    stickMoveDetected = true;
                    if (_currentlySelected.down != null)
                    {
                        _currentlySelected = _currentlySelected.down;
                    }
                    else
                    {
                        hasStuck = true;
                    }
                }
                else if (instance.WasButtonPressed(Action.MOVE_UP) || instance.WasButtonPressed(Button.DPAD_UP))
                {
                    stickMoveDetected = true;
                    if (_currentlySelected.up != null)
                    {
                        _currentlySelected = _currentlySelected.up;
                    }
                    else
                    {
                        hasStuck = true;
                    }
                }
                else if (instance.WasButtonPressed(Action.MOVE_LEFT) || instance.WasButtonPressed(Button.DPAD_LEFT))
                {
                    stickMoveDetected = true;
                    if (_currentlySelected.left != null)
                    {
                        _currentlySelected = _currentlySelected.left;
                    }
                    else
                    {
                        hasStuck = true;
                    }
                }
                else if (instance.WasButtonPressed(Action.MOVE_RIGHT) || instance.WasButtonPressed(Button.DPAD_RIGHT))
                {
                    stickMoveDetected = true;
                    if (_currentlySelected.right != null)
                    {
                        _currentlySelected = _currentlySelected.right;
                    }
                    else
                    {
                        hasStuck = true;
                    }
                }
            }
            if (stickMoveDetected && !hasStuck)
            {
                oldCurrentSelection.DeSelect();
                _currentlySelected.Select();
            }
        }

        public void set(BaseBlockClass blockToEdit_)
        {
            // Uses the first editor, in hierarchy order, whose canEditBlock accepts the block. Its
            // GameObject is activated before set so its Awake hooks have already run.
            _currentEditor = _editors.FirstOrDefault(x => x.canEditBlock(blockToEdit_));
            _currentEditor.gameObject.SetActive(true);
            _currentEditor.set(this, blockToEdit_);
            // This editor is still inactive here (Enter activates it), so inactive elements count;
            // otherwise Apply and Cancel would not be found and could never be selected.
            _uiElements = _mainBlockEditorButtonHolder.GetComponentsInChildren<BaseUIElementClass>(true);
            // The editor's own elements are appended after the button holder's, so the holder's
            // first element comes first in the list.
            _uiElements = _uiElements.Concat(_currentEditor.gameObject.getComponentsInChildrenXLayersDown<BaseUIElementClass>(1, false)).ToArray();
            foreach (BaseUIElementClass ui in _uiElements)
            {
                // Every element receives the same combined array.
                ui.set(_uiElements);
            }
        }

        public void OnCancelButtonPressed()
        {
            Exit();
        }

        public void OnApplyButtonPressed()
        {
            _currentEditor.setValues();
            Exit();
        }

        /// <summary>
        /// Requires set to have run first, because it uses _currentEditor and _uiElements. The
        /// selection always starts at the first element of the combined list.
        /// </summary>
        public void Enter(InputClass[] inputInstances_)
        {
            gameObject.SetActive(true);
            _inputInstances = inputInstances_;
            _waitOneFrame = true;
            _currentEditor.OnEnter();
            _currentlySelected = _uiElements[0];
            _currentlySelected.Select();
        }

        public void Exit()
        {
            _currentlySelected.DeSelect();
            _currentEditor.OnExit();
            gameObject.SetActive(false);
            _currentEditor.gameObject.SetActive(false);
            // Listeners receive this menu as the Enterable that exited.
            _exitMessage.Invoke(this);
        }

        public void registerForExit(UnityAction<Enterable> a_)
        {
            _exitMessage.AddListener(a_);
        }

        public void unRegisterForExit(UnityAction<Enterable> a_)
        {
            _exitMessage.RemoveListener(a_);
        }
    }
}
