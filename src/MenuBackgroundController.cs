using UnityEngine;

/// <summary>
/// Single menu background kept across scene loads; a later copy destroys itself in Start.
/// </summary>
public class MenuBackgroundController : MonoBehaviour
{
    public static MenuBackgroundController Instance { get; private set; }

    GameObject _background = null;
    // Start is called before the first frame update
    void Start()
    {
        if(Instance != null && Instance != this)
        {
            // DestroyImmediate removes the duplicate at once so it does not show for a frame.
            DestroyImmediate(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        ThemeData[] datas = ThemeDataHolder.getThemeDatas();
        if(datas.Length>0)
        {
            // A random theme's background is chosen once per run and starts hidden.
            setBackground(datas[Random.Range(0,datas.Length)]);
        }
        hideBackground(true);
    }

    public void hideBackground(bool hidden_ = true)
    {
        try
        {
            _background.gameObject.SetActive(!hidden_);
        }
        //its thrown when a user quits the game with the back button....
        catch (System.NullReferenceException)
        {

        }
        //...and then its thrown a warning that the background no longer exists because the gameObject component has been deleted
        catch (MissingReferenceException)
        {

        }
        
    }

    public void setBackground(ThemeData theme_)
    {
        if (_background != null)
        {
            // Destroy takes effect at frame end, so old and new backgrounds coexist for that
            // frame.
            Destroy(_background);
        }

        _background = Instantiate(theme_.BackgroundPrefab);
        _background.transform.SetParent(this.transform);
        _background.transform.localPosition = Vector3.zero;
        _background.transform.localRotation = Quaternion.identity;
        _background.transform.localScale = Vector3.one;
    }
}
