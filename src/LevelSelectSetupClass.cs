/*
 * Level selection step. On entry it restricts the level pool to levels that support the chosen
 * gamemode and opens the level-loading screen for every controller. A level picked through
 * OnLoadLevelReturn is stored, sets the menu background, and advances the menu. When the loading
 * screen exits, a coroutine waits for the end of the frame and goes back only if no level was
 * picked, so a pick in that same frame takes precedence.
 */
using Gameplay.Gamemodes;
using MyUI;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
public class LevelSelectSetupClass : BaseSetupMenuClass
{
    [SerializeField]
    LoadLevelClass _loadLevel;

    LevelClass _selectedLevel;

    MyInput.InputClass[] _inputInstances;

    bool _didLoadLevel;

    public LevelClass selectedLevel { get { return _selectedLevel; } }

    protected override void OnEnterMenu(BaseSetupMenuClass previousMenu_)
    {
        GamemodeType gm = origin.getSelectedGamemode();
        LevelPoolClass.Instance.Filter = x=> x.SupportedGamemodes.Contains(gm);
        LevelPoolClass.Instance.UseFilter = true;

        // Reset on each entry so a pick from an earlier visit does not count.
        _didLoadLevel = false;
        _loadLevel.registerForExit(OnLoadLevelExit);
        _loadLevel.Enter(_inputInstances);

        base.OnEnterMenu(previousMenu_);
    }

    protected override void OnExitMenu(BaseSetupMenuClass nextMenu_)
    {
        // The filter is switched off so other users of the level pool see every level again.
        LevelPoolClass.Instance.UseFilter = false;
        
        base.OnExitMenu(nextMenu_);
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        _inputInstances = new MyInput.InputClass[GlobalVariables.instance.maxPlayerCount];
        for (int i = 0; i < _inputInstances.Length; i++)
        {
            _inputInstances[i] = MyInput.InputClass.GetInputInstance(i + 1);
        }
    }

    public void OnLoadLevelReturn(LevelClass levelPrefab_)
    {
        _didLoadLevel = true;
        _selectedLevel = levelPrefab_;
        MenuBackgroundController.Instance.setBackground(levelPrefab_.EnvironmentData);

        origin.goToNextMenu();
    }

    void OnLoadLevelExit(Enterable e_)
    {
        StartCoroutine(checkIfDidLoad());
    }

    IEnumerator checkIfDidLoad()
    {
        yield return new WaitForEndOfFrame();
        if(!_didLoadLevel)
        {
            origin.goToPreviousMenu();
        }
    }
}
