using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Returns a tracked object's world position; it is called every physics step.
/// </summary>
public delegate Vector3 GetPosition();

/// <summary>
/// Points arrows at the screen edge toward tracked objects outside the main camera's view. Slot i
/// of the tracked array drives arrow i.
/// </summary>
public class OSArrowController : MonoBehaviour {

    /// <summary>
    /// Pixels kept between an arrow and the screen edge.
    /// </summary>
    private float padding = 40;
	[SerializeField]
    private Image[] _arrows;

    private int _maxObjectCount;
    private GetPosition[] _trackedObjects;

    /// <summary>
    /// tries to track an object at the index. This function will refuse to overwrite. 
    /// This function may cause a shift in important pooling mechanics, and should only be used
    /// when setting up the initial state of the arrow controller
    /// </summary>
    /// <param name="obj_">Object to track. If null, object will be cleared</param>
    /// <param name="index_">Object will set at specified index, will fail if order is been already set</param>
    public void AddTrackedObject(GetPosition obj_, int index_)
    {
        // Needs Start to have run, since Start creates the tracking array.
        try
        {
            if (_trackedObjects[index_] == null)
            {
                _trackedObjects[index_] = obj_;
            }
            else
            {
                Debug.LogWarning("tried to overwrite a osarrow tracking");
            }
        }
        catch (System.IndexOutOfRangeException)
        {
            Debug.LogWarning("tried to track object at an unsupported index " + index_);
        }
    }

    /// <summary>
    /// tracks an object as a copy of an existing tracking, won't try to shift indices around, 
    /// so theres nno correlation between given index and index into the array. 
    /// SHouldn't need to use this unless you are temporarily tracking objects.
    /// </summary>
    /// <param name="obj_">object to start tracking</param>
    /// <param name="index_">index to overwrite</param>
    public void setTrackedObject(GetPosition obj_, int index_)
    {
        try
        {
            this._trackedObjects[index_] = obj_;
        }
        catch (System.IndexOutOfRangeException)
        {
            Debug.LogWarning("tried to track object at an unsupported index " + index_);
        }
    }
    
    /// <summary>
    /// Only the two setters catch an out-of-range index; this method does not.
    /// </summary>
    public void removeTrackedObject(int index_)
    {
        _trackedObjects[index_] = null;
    }

    public void clearTrackedObjects()
    {
        for (int i = 0; i < _trackedObjects.Length; i++)
        {
            _trackedObjects[i] = null;
        }
    }

    // Use this for initialization
    void Start () {

        // Only images tagged OSTrackingArrow count, inactive ones included. Their number fixes how
        // many objects can be tracked. Each arrow's parent is what gets moved and toggled.
        _arrows = GetComponentsInChildren<Image>(true).Where(x => x.tag == "OSTrackingArrow").ToArray();

        _maxObjectCount = _arrows.Length;

        _trackedObjects = new GetPosition[_maxObjectCount];

        

        //Turn off all those arrows
        foreach (Image arrow in _arrows)
        {
            arrow.transform.parent.position = Vector3.zero;
            arrow.transform.parent.gameObject.SetActive(false);
        }
	}

    private Vector2 screenSize
    {
        get
        {
            return new Vector2(Screen.width, Screen.height);
        }
    }

	void FixedUpdate () {

        for (int i = 0; i < _maxObjectCount; i++)
        {
            //null check
            if (_trackedObjects[i] == null)
            {
                _arrows[i].transform.parent.gameObject.SetActive(false);
                continue;
            }
            else
            {
                _arrows[i].transform.parent.gameObject.SetActive(true);
            }



            Vector2 viewSpace;
            bool offScreen = isOffScreen(_trackedObjects[i], out viewSpace);

            _arrows[i].transform.parent.gameObject.SetActive(offScreen);

            if (offScreen)
            {
                

                // Viewport coordinates map to -1..1 around the screen centre and are clamped to
                // the unit circle, then taken back to pixels and kept padding away from the edges.
                // On 1920x1080, viewport (1.5, 0.5) gives (2, 0), which clamps to (1, 0), then
                // becomes (1920, 540) and is padded to (1880, 540).
                Vector2 normal = viewSpace;
                normal = Vector2.ClampMagnitude(viewportToNormalized(normal), 1);

                RectTransform rect = _arrows[i].GetComponent<RectTransform>();

                rect.parent.position = padScreenSpaceVector(normalizedToScreenSpace(normal));
                // The arrow points along the unclamped direction from the screen centre.
                rect.up = viewportToNormalized(viewSpace).normalized;
                
            }
        }
	}

    private Vector2 normalizedToViewport(Vector2 vec)
    {
        return (vec + Vector2.one) * 0.5f;
    }

    private Vector2 viewportToNormalized(Vector2 vec)
    {
        return vec * 2 - Vector2.one;
    }

    private Vector2 normalizedToScreenSpace(Vector2 vec)
    {
        return viewportToScreenSpace(normalizedToViewport(vec));
    }

    private Vector2 viewportToScreenSpace(Vector2 vec)
    {
        return Vector2.Scale(vec,screenSize);
    }

    private Vector2 padScreenSpaceVector(Vector2 vec)
    {
        return new Vector2(Mathf.Clamp(vec.x, padding, screenSize.x - padding), Mathf.Clamp(vec.y , padding, screenSize.y - padding)); 
    }

    private bool isOffScreen(GetPosition getPos_, out Vector2 pos_)
    {
        // The viewport depth is dropped, so only x and y decide whether an object is off screen.
        pos_ = (Vector2)Camera.main.WorldToViewportPoint(getPos_());
        return pos_.x < 0 || pos_.x > 1 || pos_.y < 0 || pos_.y > 1;
    }

    
}
