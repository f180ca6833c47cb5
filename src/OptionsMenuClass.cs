/*
 * Runs the settings screen: three swipe menus for graphics quality, resolution and full screen,
 * and three sliders for master, sound and music volume. Awake gathers the UI elements one level
 * below this object into _options, whose order is the navigation order. Start loads saved volumes,
 * syncs every control to the current settings and then disables the component. Enter re-enables it
 * with the players' inputs; Update moves the selection and edits values, and updateOptions applies
 * the selected control's value to AudioManager, QualitySettings or Screen. Exit reverses the
 * animations, notifies registered listeners and writes the volumes back through Settings.
 */
using UnityEngine;
using MyUI;
using UnityEngine.Events;
using MyInput;
using UnityEngine.UI;

public class OptionsMenuClass : MonoBehaviour, Enterable
{
    [SerializeField]
    private string SwooshInSoundPath;
    [SerializeField]
    private string SwooshOutSoundPath;

    [SerializeField]
    private SwipeMenuClass _graphicsQualitySettings;
    [SerializeField]
    private SwipeMenuClass _resolutionSettings;
    [SerializeField]
    private SwipeMenuClass _fullScreenSettings;
    [SerializeField]
    private SliderClass _masterVolumeController;
    [SerializeField]
    private SliderClass _soundVolumeController;
    [SerializeField]
    private SliderClass _musicVolumeController;
    /// <summary>
    /// Child UI elements in hierarchy order, indexed by _currentlySelectedSlider.
    /// </summary>
    private BaseUIElementClass[] _options;

    [SerializeField]
    private bool _wrapSelection;

    [SerializeField]
    private GameObject _buttonContainer;

    [SerializeField]
    private Image _gameLogo;
    [SerializeField]
    private Sprite _settingsSprite;
    private Sprite _logoSprite;

    [SerializeField]
    private Animator[] _anis;

    /// <summary>
    /// Invoked with this menu on Exit so the caller can take back control.
    /// </summary>
    private EnterableMessage _onExit = new EnterableMessage();

    /// <summary>
    /// Keys under which the volume values are stored in Settings.
    /// </summary>
    private static readonly string MASTER_VOLUME_KEY = "MASTER_VOLUME";
    private static readonly string SOUND_VOLUME_KEY = "SOUND_VOLUME";
    private static readonly string MUSIC_VOLUME_KEY = "MUSIC_VOLUME";
    private static readonly string GRAPHICS_QUALITY_KEY = "GRAPHICS_QUALITY";

    #region OPTIONS_MENU_INTERFACE

    public void registerForExit(UnityAction<Enterable> listener_)
    {
        _onExit.AddListener(listener_);
    }

    public void unRegisterForExit(UnityAction<Enterable> listener_)
    {
        _onExit.RemoveListener(listener_);
    }

    #endregion

    private void Awake()
    {
        // Collects elements at most one level below this object, and each element receives the
        // full array.
        _options = gameObject.getComponentsInChildrenXLayersDown<BaseUIElementClass>(1);

        foreach(BaseUIElementClass subOption_ in _options)
        {
            subOption_.set(_options);
        }

        // Remembered so Exit can restore the logo after Enter swaps in the settings sprite.
        _logoSprite = _gameLogo.sprite;
    }

    // Use this for initialization
    void Start()
    {
        // Volumes are loaded into AudioManager first so the sliders below show the saved values.
        loadSettingsFromFile();
        _musicVolumeController.currentValue = AudioManager.instance.musicVolume;
        _soundVolumeController.currentValue = AudioManager.instance.soundVolume;
        _masterVolumeController.currentValue = AudioManager.instance.masterVolume;
        _graphicsQualitySettings.setValues();
        _graphicsQualitySettings.selectData(QualitySettings.GetQualityLevel(), true);

        Resolution[] resolutions = Screen.resolutions;
        string[] resolutionStrings = new string[resolutions.Length];
        Vector2 currentResolution = new Vector2(Screen.width, Screen.height);
        int selectedResolutionIndex = -1;
        // Builds labels such as 1920x1080. If several entries match the current size, the last one
        // is selected.
        for (int i = 0; i < resolutions.Length; i++)
        {
            resolutionStrings[i] = resolutions[i].width + "x" + resolutions[i].height;
            if(resolutions[i].width == currentResolution.x && resolutions[i].height == currentResolution.y)
            {
                selectedResolutionIndex = i;
            }
        }
        _resolutionSettings.set(resolutionStrings);
        // When the current size is not in Screen.resolutions, no entry is preselected.
        if (selectedResolutionIndex != -1)
        { 
            _resolutionSettings.selectData(selectedResolutionIndex, true);
        }

        _fullScreenSettings.setValues();
        // Index 1 means full screen and 0 means windowed, matching the != 0 test in updateOptions.
        _fullScreenSettings.selectData(Screen.fullScreen ? 1 : 0, true);

        

        // Stays off until Enter, because Update iterates _inputInstances, which is only assigned
        // there.
        this.enabled = false;
    }

    private void loadSettingsFromFile()
    {
        Settings settings = Settings.Instance;
        string masterVolume = settings.getSetting(MASTER_VOLUME_KEY);
        string soundVolume  = settings.getSetting(SOUND_VOLUME_KEY );
        string musicVolume  = settings.getSetting(MUSIC_VOLUME_KEY );

        float volume;
        // A missing or unparsable entry leaves AudioManager's current value in place.
        if (masterVolume != null && float.TryParse(masterVolume, out volume))
        {
            AudioManager.instance.masterVolume = volume;
        }
        if (soundVolume != null && float.TryParse(soundVolume, out volume))
        {
            AudioManager.instance.soundVolume = volume;
        }
        if (musicVolume != null && float.TryParse(musicVolume, out volume))
        {
            AudioManager.instance.musicVolume = volume;
        }
    }

    private void saveSettingsToFile()
    {
        // Only the three volumes are saved; each is stored in its string form and then written
        // out.
        Settings.Instance.setSetting(MASTER_VOLUME_KEY, ("" + AudioManager.instance.masterVolume));
        Settings.Instance.setSetting(SOUND_VOLUME_KEY,  ("" + AudioManager.instance.soundVolume));
        Settings.Instance.setSetting(MUSIC_VOLUME_KEY,  ("" + AudioManager.instance.musicVolume));

        Settings.Instance.WriteSettingToFile(MASTER_VOLUME_KEY, true);
        Settings.Instance.WriteSettingToFile(SOUND_VOLUME_KEY, true);
        Settings.Instance.WriteSettingToFile(MUSIC_VOLUME_KEY, true);
    }

    public void Enter(InputClass[] inputs_)
    {
        // Stops any coroutines left running from a previous visit.
        StopAllCoroutines();
        enabled = true;
        _inputInstances = inputs_;
        _playSounds = true;
        foreach (Animator ani in _anis)
        {
            ani.SetTrigger("triggerSettings");
        }
        _gameLogo.sprite = _settingsSprite;
        // Sounds are muted around selectSlider so re-entering does not play the navigation sound.
        // Reselecting the same index deselects that element and selects it again.
        _playSounds = false;
        selectSlider(_currentlySelectedSlider);
        _playSounds = true;
    }

    private void playSound(string path_)
    {
        if (_playSounds)
        {
            AudioManager.instance.playSound(path_);
        }
    }

    public void Exit()
    {
        // The back sound plays while sounds are still allowed, and _onExit fires before the
        // volumes are saved.
        playSound(UISoundPlayer.backSound);
        StopAllCoroutines();
        enabled = false;
        foreach (Animator ani in _anis)
        {
            ani.SetTrigger("triggerExitSettings");
        }
        _gameLogo.sprite = _logoSprite;
       
        _onExit.Invoke(this);
        saveSettingsToFile();
    }

    void OnApplicationQuit()
    {
        // Also saves on quit, so volume changes are written even if the menu is never left.
        saveSettingsToFile();
    }

    /// <summary>
    /// Index into _options, kept between visits so Enter restores the last selection.
    /// </summary>
    private int _currentlySelectedSlider = 0;

    private InputClass[] _inputInstances;
    private bool _playSounds;
    // Update is called once per frame
    void Update()
    {
        foreach (InputClass inputInstance in _inputInstances)
        {
            // Worked out for each pad, since the up/down branches below can change the selection
            // partway through the loop.
            bool isSlider = _options[_currentlySelectedSlider] is SliderClass;
            // Up and down move the selection. For sliders, the left and right actions use
            // IsButtonDown, so holding keeps changing the value every frame, while the d-pad and
            // swipe menus step once per press.
            if (inputInstance.WasButtonPressed(Action.MOVE_DOWN) || inputInstance.WasButtonPressed(Button.DPAD_DOWN))
            {
                selectSlider(_currentlySelectedSlider + 1);
            }
            else if (inputInstance.WasButtonPressed(Action.MOVE_UP) || inputInstance.WasButtonPressed(Button.DPAD_UP))
            {
                selectSlider(_currentlySelectedSlider - 1);
            }
            else if (isSlider && (inputInstance.IsButtonDown(Action.MOVE_LEFT) || inputInstance.WasButtonPressed(Button.DPAD_LEFT)))
            {
                (_options[_currentlySelectedSlider] as SliderClass).lowerValue();
            }
            else if (!isSlider && (inputInstance.WasButtonPressed(Action.MOVE_LEFT) || inputInstance.WasButtonPressed(Button.DPAD_LEFT)))
            {
                SwipeMenuClass swipeMenu = (_options[_currentlySelectedSlider] as SwipeMenuClass);
                swipeMenu.selectData(swipeMenu.currentlySelected - 1);
                // Swipe menu changes are applied at once; slider changes wait for the release
                // branch below.
                NavigatedSwipeMenu();
            }
            else if (isSlider && (inputInstance.IsButtonDown(Action.MOVE_RIGHT) || inputInstance.WasButtonPressed(Button.DPAD_RIGHT)))
            {
                (_options[_currentlySelectedSlider] as SliderClass).raiseValue();
            }
            else if (!isSlider && (inputInstance.WasButtonPressed(Action.MOVE_RIGHT) || inputInstance.WasButtonPressed(Button.DPAD_RIGHT)))
            {
                SwipeMenuClass swipeMenu = (_options[_currentlySelectedSlider] as SwipeMenuClass);
                swipeMenu.selectData(swipeMenu.currentlySelected + 1);
                NavigatedSwipeMenu();
            }
            else if ((inputInstance.WasButtonReleased(Action.MOVE_LEFT) || inputInstance.WasButtonReleased(Action.MOVE_RIGHT)
                || inputInstance.WasButtonReleased(Button.DPAD_LEFT) || inputInstance.WasButtonReleased(Button.DPAD_RIGHT)) && !(_options[_currentlySelectedSlider] is SwipeMenuClass))
            {
                // Slider values are applied only when left or right is released, so one sound
                // plays per adjustment rather than once per frame.
                if (updateOptions())
                {
                    playSound(UISoundPlayer.submitSound);
                }
                else
                {
                    playSound(UISoundPlayer.deniedSound);
                }
            }

            // CANCEL from any pad exits, and return skips the remaining pads so none of them act
            // on the closed menu.
            if (inputInstance.WasButtonPressed(Action.CANCEL))
            {
                Exit();
                return;
            }
        }
    }

    /// <summary>
    /// Shared by both swipe directions: plays the submit sound if the setting changed and the
    /// denied sound if it already matched.
    /// </summary>
    private void NavigatedSwipeMenu()
    {
        if (updateOptions())
        {
            playSound(UISoundPlayer.submitSound);
        }
        else
        {
            playSound(UISoundPlayer.deniedSound);
        }
    }

    /// <summary>
    /// Applies the selected control's value and returns true if a setting changed, or false if it
    /// already matched.
    /// </summary>
    private bool updateOptions()
    {
        BaseUIElementClass toUpdate = _options[_currentlySelectedSlider];

        if (toUpdate == _graphicsQualitySettings)
        {
            if ((QualitySettings.GetQualityLevel() == _graphicsQualitySettings.currentlySelected))
            {
                Debug.Log("don't update graphics quality");
                return false;
            }
            QualitySettings.SetQualityLevel(_graphicsQualitySettings.currentlySelected);
            Debug.Log("update graphics quality");
            return true;
        }
        else if (toUpdate == _resolutionSettings)
        {
            Vector2 currentResolution = new Vector2(Screen.width, Screen.height);
            Resolution[] resolutions = Screen.resolutions;
            int newResolutionIndex = _resolutionSettings.currentlySelected;
            // Uses the swipe index directly as an index into Screen.resolutions, the same list
            // whose order Start used to build the labels.
            if (currentResolution.x == resolutions[newResolutionIndex].width && currentResolution.y == resolutions[newResolutionIndex].height)
            {
                Debug.Log("don't update resolution");
                return false;
            }
            // Keeps the current full-screen flag when changing size.
            Screen.SetResolution(resolutions[newResolutionIndex].width, resolutions[newResolutionIndex].height, Screen.fullScreen);
            Debug.Log("update resolution");
            return true;
        }
        else if (toUpdate == _masterVolumeController)
        {
            // Exact float comparison, so any difference counts as a change.
            if (AudioManager.instance.masterVolume == _masterVolumeController.currentValue)
            {
                return false;
            }
            AudioManager.instance.masterVolume = _masterVolumeController.currentValue;
            return true;
        }
        else if (toUpdate == _soundVolumeController)
        {
            if (AudioManager.instance.soundVolume == _soundVolumeController.currentValue)
            {
                return false;
            }
            AudioManager.instance.soundVolume = _soundVolumeController.currentValue;
            return true;
        }
        else if (toUpdate == _musicVolumeController)
        {
            if (AudioManager.instance.musicVolume == _musicVolumeController.currentValue)
            {
                return false;
            }
            AudioManager.instance.musicVolume = _musicVolumeController.currentValue;
            return true;
        }
        else if (toUpdate == _fullScreenSettings)
        {
            // Parses as (currentlySelected != 0) == Screen.fullScreen: selection 1 while already
            // in full screen gives true == true, so nothing changes.
            if (_fullScreenSettings.currentlySelected != 0 == Screen.fullScreen)
            {
                Debug.Log("don't update windowed mode");
                return false;
            }
            Screen.fullScreen = _fullScreenSettings.currentlySelected != 0;
            Debug.Log("update windowed mode");
            return true;
        }
        else
        {
            // Any element in _options that is not one of the six serialized controls ends up here.
            throw new System.NotImplementedException("toupdate cannot be not one of the above. toupdate is: " + toUpdate.name);
        }
        
    }

    private bool selectSlider(int newValue_)
    {
        
        // Out-of-range targets are denied unless _wrapSelection is set; with 6 options, 6 wraps to
        // 0 and -1 wraps to 5.
        bool didntSwitchSlider = false;
        bool isInBounds_top = newValue_ >= 0;

        bool isInBounds_bottom = newValue_ < _options.Length;
        bool isOutOfBounds = !isInBounds_bottom || !isInBounds_top;
        if (isOutOfBounds)
        {
            if (!_wrapSelection)
            {
                didntSwitchSlider = true;
            }
            else if (!isInBounds_bottom)
            {
                newValue_ -= _options.Length;
            }
            else if (!isInBounds_top)
            {
                newValue_ += _options.Length;
            }
        }

        if (didntSwitchSlider)
        {
            playSound(UISoundPlayer.deniedSound);
            return false;
        }
        playSound(UISoundPlayer.navigationSound);
        // The old element is deselected before the index changes, so only the new one stays
        // selected.
        _options[_currentlySelectedSlider].DeSelect();
        _currentlySelectedSlider = newValue_;
        _options[_currentlySelectedSlider].Select();
        return true;
    }
}
