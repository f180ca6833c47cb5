/*
 * Moves a physics-driven perspective camera so that a set of moving focus points stays in view
 * without showing much beyond a level's bounds. set(level) derives the level rectangle from block
 * positions and places the camera over it. Each frame, Update fits the camera to the focus points'
 * bounding box by choosing a target distance and recentering the target when the box leaves the
 * view. It then clamps the transform's zoom and x/y against the level. FixedUpdate pushes the
 * Rigidbody toward _targetPosition with a constant force, and LateUpdate caps its speed. Visible
 * extents are computed on the z = 0 plane, with -position.z as the viewing distance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CameraController : MonoBehaviour {
    [SerializeField]
    private bool _renderDebug;
    private Animator _ani;
    private Vector3 _middlePoint;
    /// <summary>
    /// Functions rather than stored positions, so each point is re-read whenever it is needed and
    /// tracks moving objects; a function should return the same value within one frame because it
    /// is called several times per frame.
    /// </summary>
    private List<System.Func<Vector3>> _focusPoints = new List<System.Func<Vector3>>();
    /// <summary>
    /// World-space bounds of the level, set only by set(level) and read through the two padded
    /// properties below.
    /// </summary>
    private Rect _levelRect;
    [SerializeField]
    private float _fPointPadding;
    [SerializeField]
    private float _levelInsidePadding;
    [SerializeField]
    private float _levelOutsidePadding;
    /// <summary>
    /// Level rect grown by _levelOutsidePadding on every side, e.g. min (0,0), size 20x10 and
    /// padding 2 give min (-2,-2), size 24x14.
    /// </summary>
    private Rect levelRectPadded { get { Vector2 offset = Vector2.one * _levelOutsidePadding; return new Rect(_levelRect.min - offset, _levelRect.size + offset * 2.0f); } }
    /// <summary>
    /// Level rect shrunk by _levelInsidePadding on every side; clampZoom uses it as the largest
    /// area the camera may show.
    /// </summary>
    private Rect levelRectNegativePadding { get { Vector2 offset = Vector2.one * _levelInsidePadding; return new Rect(_levelRect.min + offset, _levelRect.size - offset * 2.0f); } }
    private Rigidbody _body;
    [SerializeField]
    private Vector3 _targetPosition;
    [SerializeField]
    private float _maxSpeed;
    [SerializeField]
    private float _accelerationForce;



    /// <summary>
    /// Returns the x/y range of offsets that keeps a view of the current size, centred at
    /// _middlePoint plus the offset, inside the outward-padded level. Each bound is limited to
    /// include 0. Example: padded level x from -15 to 15, view 20 wide and _middlePoint.x 0 give
    /// min.x = min(0, -15 + 10) = -5 and max.x = max(0, 15 - 10) = 5. If the level is narrower than
    /// the view, both bounds become 0.
    /// </summary>
    private Rect getOffsetLimit(){
        Vector2 min = Vector2.zero;
        Vector2 max = Vector2.zero;
        Vector3 camFrustumSize = getFrustumSize();
        Vector3 frustumMidOffset = _middlePoint - camFrustumSize * 0.5f;
        Vector3 frustumMidOffsetOpposite = _middlePoint + camFrustumSize * 0.5f;
        Rect levelRect = levelRectPadded;
        min.x = Mathf.Min(0, levelRect.min.x - frustumMidOffset.x);
        min.y = Mathf.Min(0, levelRect.min.y - frustumMidOffset.y);

        max.x = Mathf.Max(0, levelRect.max.x - frustumMidOffsetOpposite.x);
        max.y = Mathf.Max(0, levelRect.max.y - frustumMidOffsetOpposite.y);

        return new Rect(min, max - min);
    }

    private Rect getCurrentFrustum(){
        // Viewport corners projected at depth -z land on the z = 0 plane, which gives the world
        // area currently visible there.
        Vector2 botLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, -_body.position.z));
        Vector2 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, -_body.position.z));
        return new Rect(botLeft, topRight - botLeft);
    }

    private Rect getCurrentFrustumPadded()
    {
        // Same visible area shrunk by _fPointPadding per side; focus points inside it count as
        // comfortably in view.
        Vector2 botLeft = (Camera.main.ViewportToWorldPoint(new Vector3(0, 0, -_body.position.z)) + Vector3.one * _fPointPadding);
        Vector2 topRight = (Camera.main.ViewportToWorldPoint(new Vector3(1, 1, -_body.position.z)) - Vector3.one * _fPointPadding);
        return new Rect(botLeft, topRight - botLeft);
    }

    private Vector2 getFrustumSize()
    {
        Vector2 camFrustumSize = Vector2.zero;
        float dist = -_body.position.z;
        // Visible height at distance d is 2·d·tan(fov/2), e.g. d = 10 and a 60° fov give about
        // 11.55; width is height times aspect.
        camFrustumSize.y = 2.0f * dist * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        camFrustumSize.x = camFrustumSize.y * Camera.main.aspect;
        return camFrustumSize;
    }

	/// <summary>
	/// Shake strength is driven through the Animator's "Screenshake" float; any pending stop is
	/// cancelled first so a new shake replaces the old timer. A duration of 0 or less shakes until
	/// stopCameraShake is called.
	/// </summary>
	public void ShakeCamera(float duration_, float intensity_)
    {
        _ani.SetFloat("Screenshake", intensity_);
        CancelInvoke("stopCameraShake");
        if(duration_ > 0) Invoke("stopCameraShake", duration_);
    }

    public void stopCameraShake()
    {
        CancelInvoke("stopCameraShake");
        _ani.SetFloat("Screenshake", 0f);
    }

	public void AddFocusPoint(System.Func<Vector3> fp_)
    {
        _focusPoints.Add(fp_);
    }

    /// <summary>
    /// Removal uses delegate equality, so the caller should pass the same delegate it added.
    /// </summary>
    public void RemoveFocusPoint(System.Func<Vector3> fp_)
    {
        _focusPoints.Remove(fp_);
    }

    /// <summary>
    /// Returns the bounding box of all focus points and writes their mean to average_. Multiplying
    /// the summed points by 1/Count gives the mean. Callers only invoke it while the list is
    /// non-empty.
    /// </summary>
    private Rect getFocusPointsData(out Vector2 average_)
    {
        Vector2 min = Vector2.zero;
        average_ = Vector2.zero;
        Vector2 max = Vector2.zero;
        if(_focusPoints.Count > 0)
        {
            min = _focusPoints[0]();
            max = _focusPoints[0]();
        }
        min.x = _focusPoints.Select(x => x().x).Min();
        min.y = _focusPoints.Select(x => x().y).Min();
        max.x = _focusPoints.Select(x => x().x).Max();
        max.y = _focusPoints.Select(x => x().y).Max();
        average_ = _focusPoints.Select(x => x()).Sum() * (1.0f / _focusPoints.Count);
        return new Rect(min, max - min);
    }

    void Awake()
    {
        _body = GetComponent<Rigidbody>();
        _ani = GetComponent<Animator>();
    }

	// Update is called once per frame
	void Update () {
        // Zoom and offset follow the focus points only while there are any; the clamps below run
        // every frame either way.
        if (_focusPoints.Count > 0)
        {
            clampZoom();
            updateOffsetAndZoom();
        }
        clampZoom();
        clampPosition();
        if (_renderDebug) 
		    renderDebug();
	}

    //controls the movement of the camera
    //this allows smooth movement and accelerated movement instead of camera jerks
    void FixedUpdate()
    {
        if (_renderDebug)
        {
            Debug.DrawLine(_body.position, _targetPosition, Color.red, Time.fixedDeltaTime);
        }

        //vektor from current position to targetPosition
        Vector3 dir = _targetPosition - _body.position;
        //Magnitude -> distance from current position to targetposition
        float distance = dir.magnitude;
        //distance is greater than zero
        if (distance > 0f){
            //direction the camera wants to go
            Vector3 camDir = dir / distance;
            //squared current speed of the camera
            float camSquareSpeed = _body.velocity.sqrMagnitude;
            //if the target can be reached within the next fixedUpdate
            if (distance * distance <= camSquareSpeed * Time.fixedDeltaTime * Time.fixedDeltaTime)
            {
                //directly set the position
                _body.MovePosition(_targetPosition);
                //zero out the velocity
                _body.velocity = Vector3.zero;
            }
            else
            {
                // Constant force every physics step; the speed limit is applied in LateUpdate, not
                // here.
                _body.AddForce(camDir * _accelerationForce);
            }
        }
    }
    void LateUpdate()
    {
        // Caps speed at _maxSpeed after each frame's updates, so the constant force in FixedUpdate
        // cannot accelerate the camera without bound.
        _body.velocity = Vector3.ClampMagnitude(_body.velocity, _maxSpeed);
    }



    /// <summary>
    /// Drops all focus points; afterwards Update only clamps the camera.
    /// </summary>
    public void reset()
    {
        _focusPoints.Clear();
    }


    /// <summary>
    /// Fits the view to the focus points. Their box and mean are first clamped into the padded
    /// level, shrunk again by _fPointPadding. The distance needed to show the box plus padding is
    /// then set as the target z, and the target x/y are recentred only if a box corner falls
    /// outside the padded view. Example with aspect 2, fov 60° and padding 1: a box 12 wide and 4
    /// tall needs 14x6. Width gives 14 / 2 · 0.5 / tan 30° ≈ 6.06 and height gives 6 · 0.5 / tan
    /// 30° ≈ 5.2, so the larger value, 6.06, wins.
    /// </summary>
    private void updateOffsetAndZoom()
    {
        if (_focusPoints.Count > 0)
        {
            Vector2 focusPointsAverage;
            Rect focusPointRect = getFocusPointsData(out focusPointsAverage);
            Vector2 levelPadding = Vector2.one * _fPointPadding;
            Rect levelRectPaddedClamp = new Rect(levelRectPadded.min + levelPadding, levelRectPadded.size - levelPadding * 2.0f);
            focusPointRect.min = new Vector2(Mathf.Clamp(focusPointRect.min.x, levelRectPaddedClamp.min.x, levelRectPaddedClamp.max.x), Mathf.Clamp(focusPointRect.min.y, levelRectPaddedClamp.min.y, levelRectPaddedClamp.max.y));
            focusPointRect.max = new Vector2(Mathf.Clamp(focusPointRect.max.x, levelRectPaddedClamp.min.x, levelRectPaddedClamp.max.x), Mathf.Clamp(focusPointRect.max.y, levelRectPaddedClamp.min.y, levelRectPaddedClamp.max.y));
            focusPointsAverage = new Vector2(Mathf.Clamp(focusPointsAverage.x, levelRectPaddedClamp.min.x, levelRectPaddedClamp.max.x), Mathf.Clamp(focusPointsAverage.y, levelRectPaddedClamp.min.y, levelRectPaddedClamp.max.y));
            float requiredCamWidth = ((focusPointRect.max.x - focusPointRect.min.x) + _fPointPadding * 2.0f);
            float requiredCamHeight = ((focusPointRect.max.y - focusPointRect.min.y) + _fPointPadding * 2.0f);
            float camDistanceWidth = requiredCamWidth / Camera.main.aspect * 0.5f / Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float camDistanceHeight = requiredCamHeight * 0.5f / Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float camDistance = Mathf.Max(camDistanceWidth, camDistanceHeight);
            if (_renderDebug)
                focusPointRect.drawRect(Color.magenta, Time.deltaTime);
            setCamZoom(camDistance);
            clampZoom();
            Rect currentFrustrum = getCurrentFrustumPadded();
            // Checking only the two corners is enough because the padded view is an axis-aligned
            // rectangle.
            bool updateOffset = !currentFrustrum.Contains(focusPointRect.min) || !currentFrustrum.Contains(focusPointRect.max);
            if (updateOffset)
            {
                Vector3 centeringOffset = focusPointRect.center - currentFrustrum.center;
                moveCam(centeringOffset);
            }
        }
    }

	/// <summary>
	/// Needs at least one block, since index 0 seeds the scan. The level rect reaches one unit past
	/// the outermost block positions on each side. The camera is then placed over the padded
	/// level's centre at the distance that fits the level minus the inside padding, both directly
	/// and as the movement target.
	/// </summary>
	public void set(LevelClass level_)
    {
        //reset camera
        transform.rotation = Quaternion.identity;
        //calculate min/max offsets 
        BaseBlockClass maxX = level_.getLevelBlocks()[0];
        BaseBlockClass maxY = maxX;
        BaseBlockClass minX = maxX;
        BaseBlockClass minY = maxX;
        foreach (BaseBlockClass block in level_.getLevelBlocks())
        {
            Vector3 blockPos = block.transform.position;
            if(blockPos.x < minX.transform.position.x)
            {
                minX = block;
            }
            if (blockPos.x > maxX.transform.position.x)
            {
                maxX = block;
            }
            if (blockPos.y < minY.transform.position.y)
            {
                minY = block;
            }
            if (blockPos.y > maxY.transform.position.y)
            {
                maxY = block;
            }
        }
        _levelRect.min = new Vector3(minX.transform.position.x - 1.0f, minY.transform.position.y - 1.0f);
        _levelRect.max = new Vector3(maxX.transform.position.x + 1.0f, maxY.transform.position.y + 1.0f);
        
        float levelWidth = _levelRect.max.x - _levelRect.min.x;
        float levelHeight = _levelRect.max.y - _levelRect.min.y;
        float levelRatio = levelWidth / levelHeight;
        // When the level is wider than the screen's aspect, the view height must be width/aspect.
        // For example, 20x10 on a 16:9 screen needs a height of 11.25 rather than 10.
        float camDistanceOutside = (levelRatio > Camera.main.aspect ? levelWidth / Camera.main.aspect : levelHeight) * 0.5f / Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float camDistanceInside = ((levelRatio > Camera.main.aspect ? levelWidth / Camera.main.aspect : levelHeight) - _levelInsidePadding * 2.0f) * 0.5f / Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        _body.MovePosition((Vector3)levelRectPadded.center + Vector3.back * camDistanceInside);
        setCamPos((Vector3)levelRectPadded.center + Vector3.back * camDistanceInside);
    }

    private void renderDebug()
    {
        Rect currentLevelFrustrum = getCurrentFrustum();
        Rect offsetLimit = getOffsetLimit();
        Rect currentFrustrumPadded = getCurrentFrustumPadded();
        drawSquare(currentLevelFrustrum, Color.blue, Time.deltaTime);
        drawSquare(currentFrustrumPadded, Color.cyan, Time.deltaTime);
        drawSquare(levelRectPadded, Color.red, Time.deltaTime);
        drawSquare(_levelRect, Color.green, Time.deltaTime);
        drawSquare(levelRectNegativePadding, Color.red, Time.deltaTime);
    }

    private void drawSquare(Rect rect_, Color c_, float duration_)
    {
        rect_.drawRect(c_, duration_);
    }

    private void moveCam(Vector2 toMove_)
    {
        // Sets the target's x/y to the body's current x/y plus toMove_ and leaves the target z
        // unchanged, because the Vector2 casts drop z.
        _targetPosition += (Vector3)((Vector2)(_body.position - _targetPosition) + toMove_);
    }

    private void setCamPos(Vector3 newPos_)
    {
        _targetPosition = newPos_;
    }

    private void setCamZoom(float distance_)
    {
        _targetPosition.z = -distance_;
    }

    /// <summary>
    /// Writes the clamped x/y straight to the transform, keeping the body's z; the limits come from
    /// getOffsetLimit.
    /// </summary>
    private void clampPosition()
    {
        Rect limit = getOffsetLimit();
        float newX = Mathf.Clamp(_body.position.x, limit.min.x, limit.max.x);
        float newY = Mathf.Clamp(_body.position.y, limit.min.y, limit.max.y);
        transform.position = new Vector3(newX, newY, _body.position.z);
    }

    /// <summary>
    /// Never lets the camera get further away than the distance at which the inward-padded level
    /// fills the view. It moves the camera closer only, because z is negative.
    /// </summary>
    private void clampZoom()
    {
        Rect levelRectInside = levelRectNegativePadding;
        float levelRatio = levelRectInside.width / levelRectInside.height;
        float longerSide = levelRatio > Camera.main.aspect ? levelRectInside.width / Camera.main.aspect : levelRectInside.height;
        float maxDistance = longerSide * 0.5f / Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float newZ = Mathf.Max(_body.position.z, -maxDistance);
        transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
    }
}
