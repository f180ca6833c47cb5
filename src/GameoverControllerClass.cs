/*
 * Shows the end-of-match countdown and the game-over banner. Start hides both and registers
 * callbacks on the timer at 10, 3, 2 and 1 seconds. Each callback does nothing while the timer
 * counts up. The 3, 2 and 1 second callbacks step the countdown through countdownImages[0..2] and
 * play the count sound, and the 10 second callback fires an animator trigger on the timer.
 * doGameover puts a colour correction effect on the main camera, which Update then fades toward
 * grey, and shows the banner. After _displayTime seconds, gameoverEnd raises OnGameoverReturn,
 * clears its listeners and hides both images.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class GameoverControllerClass : MonoBehaviour
{
    [SerializeField]
    private Image _countDown;

    [SerializeField]
    private Image _game;

    [SerializeField]
    private string _countSound;

    [SerializeField]
    private string _gameSound;

    [SerializeField]
    private TimerClass _timer;

    [SerializeField]
    private float _displayTime;

    /// <summary>
    /// Listeners are removed after each raise, so anything that wants the next game-over return has
    /// to subscribe again.
    /// </summary>
    private UnityEvent _onGameoverReturn = new UnityEvent();

    /// <summary>
    /// events/listeners
    /// </summary>
    /// 
    public UnityEvent OnGameoverReturn { get { return _onGameoverReturn; } }

    /// <summary>
    /// Set true when the 3 second countdown starts, and false once doGameover runs.
    /// </summary>
    public bool IsCounting
    {
        get;
        private set;
    }

    private UnityStandardAssets.ImageEffects.ColorCorrectionCurves _grayFader;
    private bool _fadeSaturation;

    void Awake()
    {
       
    }

    // Use this for initialization
    void Start()
    {
        hide();

        _timer.AddTimeListener(10, OnTenSecondsLeft);
        _timer.AddTimeListener(3, OnThreeSecondsLeft);
        _timer.AddTimeListener(2, OnTwoSecondsLeft);
        _timer.AddTimeListener(1, OnOneSecondLeft);

    }

    void Update()
    {
        if (_grayFader != null && _fadeSaturation)
        {
            // Falls by one third per second, so from a saturation of 1 it reaches 0 after about 3
            // seconds and the fade stops.
            _grayFader.saturation -= Time.deltaTime * 0.33333334f;//0.333.. should equal 1/3 of a second 
            if (_grayFader.saturation <= 0.0f)
            {
                _grayFader.saturation = 0.0f;
                _fadeSaturation = false;
            }
        }
    }


    void OnThreeSecondsLeft()
    {

        // The countdown only applies to a timer counting down toward zero.
        if (_timer.tickingUp) { return; }
        hide(false);

        // hide(false) showed both images, so the banner is hidden again to leave only the
        // countdown.
        _game.gameObject.SetActive(false);

        IsCounting = true;
        _countDown.sprite = GlobalVariables.instance.countdownImages[0];
        AudioManager.instance.playSound(_countSound);

    }
    void OnTwoSecondsLeft()
    {
        if (_timer.tickingUp) { return; }
        _countDown.sprite = GlobalVariables.instance.countdownImages[1];
        AudioManager.instance.playSound(_countSound);
    }

    void OnOneSecondLeft()
    {
        if (_timer.tickingUp) { return; }
        _countDown.sprite = GlobalVariables.instance.countdownImages[2];
        AudioManager.instance.playSound(_countSound);
    }
    void OnTenSecondsLeft()
    {
        if (_timer.tickingUp) { return; }
        _timer.GetComponent<Animator>().SetTrigger("TenSec");

    }


    public void hideCounter(bool hide = true)
    {
        _countDown.gameObject.SetActive(!hide);
    }
    void hide(bool hidden_ = true)
    {
        _game.gameObject.SetActive(!hidden_);
        _countDown.gameObject.SetActive(!hidden_);
    }

    public void doGameover()
    {
        //add the gray fade in
        _grayFader = Camera.main.gameObject.getOrAddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();
        _grayFader.enabled = true;
        _fadeSaturation = true;

        AudioManager.instance.playSound(_gameSound);
        _countDown.gameObject.SetActive(false);
        IsCounting = false;
        _game.gameObject.SetActive(true);


        //inform that gameover is about to end in displayTime seconds:
        Invoke("gameoverEnd", _displayTime);

    }
    void gameoverEnd()
    {
        //inform everyone that gameover is about to end
        _onGameoverReturn.Invoke();

        //remove all references that shouldn't exist anymore
        _onGameoverReturn.RemoveAllListeners();

        hide();
    }



    /// <summary>
    /// Puts saturation back to full and turns the effect off; does nothing if doGameover never ran.
    /// </summary>
    public void DisableGreyScale()
    {
        if (_grayFader != null)
        {
                _grayFader.saturation = 1.0f;
            _grayFader.enabled = false;
        }
    }
}
