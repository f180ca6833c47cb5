/*
 * The level editor's save screen: Enter fills the name field with the current level name and
 * selects the first element, and Update moves the selection along each element's up, down, left
 * and right links and handles confirm and cancel. Pressing save runs a chain of checks: goal-level
 * rules, then spawn count, then a name clash with the level pool. A failed check opens a dialog,
 * deselects, disables this component and resumes through a callback that re-enables it and
 * reselects. Only a save that passes the checks, or is confirmed, reaches doSaveLevel, which
 * writes the level, asks for a screenshot and shows a success dialog.
 */
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using MyInput;
using MyUI;
using Gameplay;

public class LevelEditorSaveMenuClass : MonoBehaviour, Enterable
{
    /// <summary>
    /// Raised by Exit with this menu as argument to each listener added through registerForExit.
    /// </summary>
    private EnterableMessage _exitMessage = new EnterableMessage();

    [SerializeField]
    private ScreenCaptureClass _screenshotter;

    /// <summary>
    /// Despite its name this dialog also shows the overwrite question, the refusal to overwrite and
    /// the success message.
    /// </summary>
    [SerializeField]
    private DialogClass _spawnPointDialog;
    /// <summary>
    /// Used only for the goal-level rule failures, always with a single ok button.
    /// </summary>
    [SerializeField]
    DialogClass _illegalNootballLevelDialog;

    private InputClass[] _inputInstances;

    private BaseUIElementClass[] _elements;
    private BaseUIElementClass _currentlySelected;
    Vector2[] _directions = new Vector2[] { Vector2.down, Vector2.right, Vector2.up, Vector2.left };
    private TextFieldClass _saveNameInputField;

    /// <summary>
    /// _shouldUpdate is cleared by OnElementExit so the next Update is skipped and the confirm that
    /// closed the element is not read again as a press here.
    /// </summary>
    private bool _spawnPointDialogAnswer = false, _shouldUpdate = true;

    /// <summary>
    /// Enter reads _elements[0], so this Start must have run before the first Enter.
    /// </summary>
    protected void Start()
    {
        _saveNameInputField = GetComponentInChildren<TextFieldClass>();

        // Each element gets the whole array.
        _elements = gameObject.getComponentsInChildrenXLayersDown<BaseUIElementClass>(1);
        foreach (BaseUIElementClass element in _elements)
            element.set(_elements);


        gameObject.SetActive(false);
    }
    
    protected void Update()
    {
        //this is to not press buttons directly after closing menus
        if(!_shouldUpdate)
        {
            // Skips exactly one frame, then resumes normal handling.
            Debug.Log("wait one frame!");
            _shouldUpdate = true;
            return;
        }


        //if entered
        if (_inputInstances != null)
        {
            //for all controllers
            for (int i = 0; _inputInstances != null && i < _inputInstances.Length; i++)
            {
                //handle navigation
                handleNavigation(_inputInstances[i]);

                //confirm
                if (_inputInstances[i].WasButtonPressed(Action.CONFIRM))
                {
                    //if selectable has inputField, first press e.g enter opens keyboard, second press selects this element

                    //if element is enterable
                    if (_currentlySelected is Enterable)
                    {
                        //special case for naming and deleting default
                        if (_currentlySelected == _saveNameInputField && _saveNameInputField.textValue == "EmptyLevel" && LevelClass.Instance.name == "EmptyLevel")
                            _saveNameInputField.setText(string.Empty);

                        //enter
                        Enterable enterable = _currentlySelected as Enterable;
                        // An enterable element takes over input until it exits, and OnElementExit
                        // hands control back.
                        enterable.Enter(_inputInstances);

                        // The return below stops the remaining inputs for this frame, since this
                        // component is now disabled until OnElementExit.
                        enterable.registerForExit(OnElementExit);

                        this.enabled = false;
                        return;
                    }
                    else
                    {
                        //press

                        _currentlySelected.Press();
                    }
                }
                //back
                else if (_inputInstances[i].WasButtonPressed(Action.CANCEL))
                {
                    // Exit clears _inputInstances, which ends the loop through its condition.
                    Exit();
                }
            }
        }
    }

    /// <summary>
    /// Directions are tried in the order down, right, up, left, and one moves only if that link is
    /// non-null. Pressing down where down is null falls through to the denied branch and plays the
    /// denied sound, unless another pressed direction has a link.
    /// </summary>
    void handleNavigation(InputClass inputInstance_)
    {
        bool moved = false;

        //down
        if ((inputInstance_.WasButtonPressed(Action.MOVE_DOWN) || inputInstance_.WasButtonPressed(Button.DPAD_DOWN)) && _currentlySelected.down != null)
        {
            moved = true;

            _currentlySelected.DeSelect();
            _currentlySelected = _currentlySelected.down;
            _currentlySelected.Select();
        }
        //right
        else if ((inputInstance_.WasButtonPressed(Action.MOVE_RIGHT) || inputInstance_.WasButtonPressed(Button.DPAD_RIGHT)) && _currentlySelected.right != null)
        {
            moved = true;

            _currentlySelected.DeSelect();
            _currentlySelected = _currentlySelected.right;
            _currentlySelected.Select();
        }
        //up
        else if ((inputInstance_.WasButtonPressed(Action.MOVE_UP) || inputInstance_.WasButtonPressed(Button.DPAD_UP)) && _currentlySelected.up != null)
        {
            moved = true;

            _currentlySelected.DeSelect();
            _currentlySelected = _currentlySelected.up;
            _currentlySelected.Select();
        }
        //left
        else if ((inputInstance_.WasButtonPressed(Action.MOVE_LEFT) || inputInstance_.WasButtonPressed(Button.DPAD_LEFT)) && _currentlySelected.left != null)
        {
            moved = true;

            _currentlySelected.DeSelect();
            _currentlySelected = _currentlySelected.left;
            _currentlySelected.Select();
        }
        //denied
        else if (inputInstance_.WasButtonPressed(Action.MOVE_DOWN) || inputInstance_.WasButtonPressed(Action.MOVE_RIGHT) || inputInstance_.WasButtonPressed(Action.MOVE_UP) || inputInstance_.WasButtonPressed(Action.MOVE_LEFT) ||
            inputInstance_.WasButtonPressed(Button.DPAD_DOWN) || inputInstance_.WasButtonPressed(Button.DPAD_RIGHT) || inputInstance_.WasButtonPressed(Button.DPAD_UP) || inputInstance_.WasButtonPressed(Button.DPAD_LEFT))
        {
            // Played at this menu's position, like the navigation sound below.
            AudioManager.instance.playSound(UISoundPlayer.deniedSound, transform.position); //denied sfx
        }

        if (moved)
            AudioManager.instance.playSound(UISoundPlayer.navigationSound, transform.position); //navigate sfx

    }

    /// <summary>
    /// Exit callback of an entered element: removes itself so listeners don't stack, re-enables
    /// Update and arms the one-frame skip.
    /// </summary>
    void OnElementExit(Enterable element_)
    {
        _shouldUpdate = false;
        element_.unRegisterForExit(OnElementExit);
        this.enabled = true;
    }

    /// <summary>
    /// Only returns to the menu; with no spawns the save is never attempted.
    /// </summary>
    void OnNoSpawnQueryAnswer(bool answer_)
    {
        //dont do anything - need to press at least once
        onQueryReturn(answer_);
    }

    /// <summary>
    /// A yes continues to the name check; a no returns to editing.
    /// </summary>
    void OnFewSpawnQueryAnswer(bool answer_)
    {
        onQueryReturn(answer_);

        if (answer_)
        {
            //go on to save level
            Debug.Log("save anyway!");
            checkLevelExists();
        } 
    }

    /// <summary>
    /// Shared return for every dialog: re-enables Update and reselects the element that was
    /// deselected when the dialog opened.
    /// </summary>
    void onQueryReturn(bool answer_)
    {
        this.enabled = true;
        _currentlySelected.Select();
    }

    /// <summary>
    /// A goal island makes the level need a pickup spawn block and goals for both teams. Then zero
    /// spawns refuse the save, one to three ask for confirmation, and four or more go straight on
    /// to the name check.
    /// </summary>
    public void OnSaveButtonPressed()
    {
        //check for spawnpoints
        SpawnBlockClass[] spawns = LevelClass.Instance.getAllSpawns().ToArray();

        //check if level requires pickup spawns
        if (LevelClass.Instance.Islands.Where(x => x.type == IslandType.GOAL_ISLAND).Count() > 0)
        {
            //check that they are present
            if (LevelClass.Instance.getLevelBlocks().Where(x => x.typeOfBlock == BlockType.PICKUP_SPAWN_POINT).Count() == 0)
            {
                _illegalNootballLevelDialog.set(OnNBQueryReturn, "Unable to save - Item spawn is required on Nootball level", "ok");
                _illegalNootballLevelDialog.Enter(_inputInstances);

                _currentlySelected.DeSelect();

                this.enabled = false;
                return;
            }

            //also check that at least one goal exist per team
            var goals = LevelClass.Instance.Islands.Where(x => x.type == IslandType.GOAL_ISLAND).Select(x => x as GoalIslandClass);
            if (goals.Where(x => x.teamTag == Team.BLUE_TEAM).Count() == 0 || goals.Where(x => x.teamTag == Team.RED_TEAM).Count() == 0)
            {
                _illegalNootballLevelDialog.set(OnNBQueryReturn, "Unable to save - Level requires goal for both teams (modify goal to select team)", "ok");
                _illegalNootballLevelDialog.Enter(_inputInstances);

                _currentlySelected.DeSelect();

                this.enabled = false;
                return;
            }
        }

        //if no spawnpoints - dont save
        if (spawns.Length < 1)
        {
            _spawnPointDialog.set(OnNoSpawnQueryAnswer, " Unable to save - Level requires atleast one player spawn", "ok");
            _spawnPointDialog.Enter(_inputInstances);

            _currentlySelected.DeSelect();

            this.enabled = false;
            return;
        }
        //if not enough spawnpoints - query on save
        else if (spawns.Length < 4)
        {           
            // With 2 spawns the text reads "(you only placed 2)".
            _spawnPointDialog.set(OnFewSpawnQueryAnswer, "A level requires at least one spawnpoint per player (you only placed " + spawns.Length + ") Save anyway?", "yes", "no");
            _spawnPointDialog.Enter(_inputInstances);

            _currentlySelected.DeSelect();

            this.enabled = false;
            return;
        }
        //continue to save
        checkLevelExists();
    }

    /// <summary>
    /// Copies the typed name into the level first, then looks it up in the pool: a non-custom match
    /// refuses, a custom match asks to overwrite, and no match saves at once.
    /// </summary>
    public void checkLevelExists()
    {
        //take the name of the level from the input field
        setLevelName();

        LevelClass level = LevelClass.Instance;

        //if exists, overwrite
        LevelClass existingLevel = LevelPoolClass.Instance.getLevel(level.name);

        //if exists
        if (existingLevel != null)
        {
            //if not custom - not able to save
            if (!existingLevel.isCustom)
            {              
                _spawnPointDialog.set(onDeniedOverwriteReturn, "level already exists as standard level and cannot be overwritten", "ok");
                _spawnPointDialog.Enter(_inputInstances);

                _currentlySelected.DeSelect();

                this.enabled = false;
                return;
            }

            //overwite this?
            _spawnPointDialog.set(onQueryOverwriteReturn, "level already exists. overwrite?", "yes", "no");
            _spawnPointDialog.Enter(_inputInstances);

            _currentlySelected.DeSelect();

            this.enabled = false;
            return;
        }
        doSaveLevel();
    }

    /// <summary>
    /// A yes saves over the existing custom level; a no returns to editing.
    /// </summary>
    void onQueryOverwriteReturn(bool answer_)
    {
        onQueryReturn(answer_);

        //to save level to exisitng pool (also overwrites)
        if (answer_)
        {
            doSaveLevel();
        }
    }

    /// <summary>
    /// Only returns to the menu; the level stays unsaved.
    /// </summary>
    void onDeniedOverwriteReturn(bool answer_)
    {
        onQueryReturn(answer_);
        //return to editing
    }

    /// <summary>
    /// Return from the goal-level refusal; nothing is saved.
    /// </summary>
    void OnNBQueryReturn(bool answer_)
    {
        onQueryReturn(answer_);
    }


    /// <summary>
    /// Strips "\r\n" first, then the platform newline, then bare "\n"; for example "My\r\nLevel\n"
    /// becomes "MyLevel".
    /// </summary>
    void setLevelName()
    {
        LevelClass level = LevelClass.Instance;

        //set name of base object to current input name
        string newName = _saveNameInputField.textValue;

        //remove newlines (also system specfic ones)
        newName = newName.Replace("\r\n", string.Empty);
        newName = newName.Replace(System.Environment.NewLine, string.Empty);
        newName = newName.Replace("\n", string.Empty);

        //set it in level
        level.name = newName;
    }

    /// <summary>
    /// Stores the main camera position, sets the supported gamemodes, destroys loose objects and
    /// saves through the pool. The string SaveLevel returns is passed with the callback to the
    /// screenshotter, and the success dialog appears without waiting for the screenshot.
    /// </summary>
    public void doSaveLevel()
    {
        LevelClass level = LevelClass.Instance;

        //save camera offset
        level.initialCameraOffset = Camera.main.transform.position;

        // The level component is enabled only from setting gamemodes through the save and disabled
        // again afterwards.
        level.enabled = true;

        //set supported gamemodes
        level.setSupportedGamemodes();

        //remove loose stuff
        foreach (GameObject loosedObject in level.looseObjects)
        {
            // DestroyImmediate removes the object at once rather than at frame end, so it is gone
            // before SaveLevel reads the level.
            loosedObject.transform.SetParent(null);
            DestroyImmediate(loosedObject);
        }

        //fetch level code
        string levelCodeString = LevelPoolClass.Instance.SaveLevel(level);
        // Only a level really written counts as saved; a refused or cancelled save keeps it dirty.
        level.isDirty = false;

        level.enabled = false;

        //save screenshot (wait for it)
        _screenshotter.TakeScreenShot(OnScreenShotReady, levelCodeString);


        _spawnPointDialog.set(onQueryReturn, "save successful!", "ok");
        _spawnPointDialog.Enter(_inputInstances);

        _currentlySelected.DeSelect();

        this.enabled = false;
    }

    //this is for save only
    private void OnScreenShotReady(byte[] data_, string path_)
    {
        // File.WriteAllBytes overwrites any existing file at that path; the level then reloads the
        // screenshot just written.
        File.WriteAllBytes(path_, data_);

        //after saving and getting screenshot, load the screenshot again
        LevelClass.Instance.loadScreenshot();
    }
    
    /// <summary>
    /// Same as cancel: leaves without saving.
    /// </summary>
    public void OnBackButtonPressed()
    {
        Debug.Log("save level back");
    

        Exit();
    }
    
    /// <summary>
    /// Always starts on the first element and shows the level's current name in the field.
    /// </summary>
    public void Enter(InputClass[] inputInstances_)
    {
        _inputInstances = inputInstances_;
        _currentlySelected = _elements[0];
        _currentlySelected.Select();


        gameObject.SetActive(true);

        //set level name in inputbuttons
        string levelName = LevelClass.Instance.name;
        _saveNameInputField.setText(levelName);

       
    }

    /// <summary>
    /// Clears the inputs first, so Update stops reading them even while listeners run.
    /// </summary>
    public void Exit()
    {
        _inputInstances = null;

        _currentlySelected.DeSelect();

        _exitMessage.Invoke(this);
        gameObject.SetActive(false);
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
