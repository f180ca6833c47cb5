using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Self-sufficient class that counts time and displays it in the prefab meant for displaying it
/// Instantiating is not required, the prefab is already set up
/// Anything set prior to preparing (awakening) will be overridden - set things up during prepare, use setTime after preparing.
/// If no gamemode lasts longer than 60 minutes, one of the text fields could be removed. Olso affects most of the timerprefabs, if modification is deemed necessary.
/// </summary>
public class TimerClass : MonoBehaviour
{
    #region variables and getters/setters
    /// <summary>
    /// Created in Awake, so anything assigned before Awake is replaced.
    /// </summary>
    public TimerExpiredEvent timerExpiresCallback { get; set; }
    public bool isTicking { get; set; }
    public bool tickingUp { get; set; }

    [SerializeField]
    private Sprite[] numbers;

    [SerializeField]
    private RectTransform minutesParent;
    [SerializeField]
    private RectTransform secondsParent;
    private Image[] _minutesNrs;
    private Image[] _secondsNrs;

    [SerializeField]
    private float _value;
    [SerializeField]
    private float _startingValue;
    private int _lastCheckedSecond;

    private Dictionary<int, UnityEvent> _timerEvents = new Dictionary<int, UnityEvent>();
    #endregion

    #region methods
    public void AddTimeListener(int timeInSeconds_, UnityAction func_)
    {
        if (!_timerEvents.ContainsKey(timeInSeconds_))
        {
            _timerEvents.Add(timeInSeconds_, new UnityEvent());
        }

        _timerEvents[timeInSeconds_].AddListener(func_);
    }

    public void removeTimeListener(int timeInSeconds_, UnityAction func_)
    {
        if (_timerEvents.ContainsKey(timeInSeconds_))
        {
            _timerEvents[timeInSeconds_].RemoveListener(func_);
        }
    }

    public void reset()
    {
        _value = _startingValue;
        enabled = true;
    }

    public void setTime(int minutes_, int seconds_)
    {
        setTime(seconds_ + minutes_ * 60f);
    }

    public void setTime(float time_)
    {
        // A time of zero or less makes the timer count up from zero; a positive time counts down
        // from that value.
        tickingUp = time_ <= 0;
        _startingValue = Mathf.Max(time_, 0);
        _value = _startingValue;
    }
    #endregion

    #region MonoBehaviour functions
    void Awake()
    {
        if (minutesParent != null)
        {
            _minutesNrs = minutesParent.GetComponentsInChildren<Image>();
        }

        _secondsNrs = secondsParent.GetComponentsInChildren<Image>();
        timerExpiresCallback = new TimerExpiredEvent();
    }

    void FixedUpdate()
    {
        if (isTicking)
        {
            // Time advances by fixed timesteps, so the timer depends on physics time and stops
            // when timeScale is zero.
            _value += tickingUp ? Time.fixedDeltaTime : -Time.fixedDeltaTime;
        }

        // For example 3725 s gives 1 hour, 2 minutes and 5 seconds.
        int hours = (int)(_value / 3600f);
        int minutes = (int)((_value - hours*3600) / 60f);
        int seconds = (int)(_value%60f);
        // This is the total whole seconds, and a listener fires once each time it changes. Seconds
        // skipped in one step, or repeated after reset, are not reported.
        int secondCount = seconds + minutes*60 + hours * 3600;

        if (_lastCheckedSecond != secondCount)
        {
            _lastCheckedSecond = secondCount;

            if (_timerEvents.ContainsKey(secondCount))
            {
                _timerEvents[secondCount].Invoke();
            }

            // A countdown expires when the whole-second count first becomes 0, which means up to
            // nearly one second before _value reaches zero.
            if (secondCount == 0 && !tickingUp)
            {
                timeOut();
            }
        }

        if (_minutesNrs != null)
        {
            // Only the minutes and seconds parts are displayed; hours are not.
            setValue(minutes, _minutesNrs);
        }
        setValue(seconds, _secondsNrs);
    }

    #endregion

    #region helper functions
    private void timeOut()
    {
        _value = 0;
        timerExpiresCallback.Invoke();
        _lastCheckedSecond = 0;
        // Disabling the component stops FixedUpdate; reset enables it again.
        enabled = false;
    }

    private void setValue(int value, Image[] numbers_)
    {
        // Two digits per field, so values of 100 or more index past the ten sprites.
        int firstNr = value / 10;
        int secondNr = value % 10;
        numbers_[0].sprite = numbers[firstNr];
        numbers_[1].sprite = numbers[secondNr];
    }
    #endregion

    #region subclasses
    public class TimerExpiredEvent : UnityEvent
    { }
    #endregion
}
