/*
 * Takes a single PNG snapshot of the screen on request. The attached camera stays disabled until
 * TakeScreenShot enables it and raises a flag. After that camera renders, OnPostRender reads the
 * screen into a texture sized at Start, encodes it, passes the bytes and the stored path to every
 * listener, then clears the listeners and disables the camera again. Several requests made before
 * one render all receive the same image along with the last path given.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Camera))]
public class ScreenCaptureClass : MonoBehaviour {

    private OnSnapShotReady returnSnap = new OnSnapShotReady();
    private string _completePath;
    private bool _takeSnap;
    private Texture2D _tex;
    private Camera _cam;
    // Use this for initialization
    void Start () {
	    _cam = GetComponent<Camera>();
        _cam.enabled = false;
        _tex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
    }

    // Update is called once per frame
    void Update () {
	    
	}

    public void TakeScreenShot(UnityAction<byte[], string> return_, string completePath_)
    {
        returnSnap.AddListener(return_);
        _cam.enabled = true;
        _takeSnap = true;
        _completePath = completePath_;
    }


    void OnPostRender()
    {
        if (_takeSnap){
            // ReadPixels copies from the active render target into _tex, whose size was fixed from
            // the screen size in Start.
            _tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            byte[] bytes = _tex.EncodeToPNG();
            returnSnap.Invoke(bytes, _completePath);
            returnSnap.RemoveAllListeners();
            _takeSnap = false;
            _cam.enabled = false;
        }

    }


    public class OnSnapShotReady : UnityEvent<byte[], string>
    {

    }


}
