/*
 * Base for the setup menu screens. Set stores the owning GameSetupClass, runs OnSet and leaves the
 * object inactive. EnterMenu activates it before calling OnEnterMenu, and ExitMenu calls
 * OnExitMenu before deactivating it. Unity's Awake, Start and Update, and CleanUp, each forward to
 * an overridable hook.
 */
using UnityEngine;

public abstract class BaseSetupMenuClass : MonoBehaviour
{
    protected GameSetupClass origin;

    protected virtual void OnSet() { }
    public void Set(GameSetupClass origin_)
    {
        origin = origin_;
        OnSet();
        // Enabled here so Update runs once EnterMenu later activates the object.
        enabled = true;
        gameObject.SetActive(false);
    }

    protected virtual void OnEnterMenu(BaseSetupMenuClass previousMenu_) { }
    public void EnterMenu(BaseSetupMenuClass previousMenu_)
    {
        gameObject.SetActive(true);
        OnEnterMenu(previousMenu_);
    }

    protected virtual void OnExitMenu(BaseSetupMenuClass nextMenu_) { }
    public void ExitMenu(BaseSetupMenuClass nextMenu_)
    {
        OnExitMenu(nextMenu_);
        gameObject.SetActive(false);
    }

    protected virtual void OnAwake() { }
    void Awake()
    {
        OnAwake();
    }

    protected virtual void OnStart() { }
    void Start()
    {
        OnStart();
    }

    protected virtual void OnUpdate() { }
    void Update()
    {
        OnUpdate();
    }

    public void CleanUp()
    {
        OnCleanUp();
    }
    protected virtual void OnCleanUp() { }
}
