/*
 * Runs a countdown on one UI image: three numbered steps, then a final "go" step, each showing its
 * sprite, playing its sound and holding for the shared interval. It then hides the image and fires
 * OnCountDownEnd once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


//Countdown timer that calls OnCountDownEnd when the countdown has finished
public class CountDownClass : MonoBehaviour {

    [SerializeField]
    private Image _counterImage;
    [SerializeField]
    private UnityEvent _onCountDownEnd = new UnityEvent();

    public UnityEvent OnCountDownEnd { get { return _onCountDownEnd; } }
    public void startTimer() {
        StartCoroutine(counter());
    }

    /// <summary>
    /// Takes four intervals in all: sprites 0 to 2 with their own sounds, then sprite 3 with the go
    /// sound. Setting the colour to opaque white first undoes the transparency left by an earlier
    /// run.
    /// </summary>
    private IEnumerator counter() {
        _counterImage.color = Color.white;
        for(int i = 0; i < 3; i ++) {
            _counterImage.sprite = GlobalVariables.instance.countdownImages[i];
            AudioManager.instance.playSound(GlobalVariables.instance.countdownSounds[i], Vector3.zero);
            yield return new WaitForSeconds(GlobalVariables.instance.countdownTimeInterval);
        }
        _counterImage.sprite = GlobalVariables.instance.countdownImages[3];
        AudioManager.instance.playSound(GlobalVariables.instance.goSound, Vector3.zero);
        yield return new WaitForSeconds(GlobalVariables.instance.countdownTimeInterval);
        _counterImage.color = new Color(1, 1, 1, 0);
        _onCountDownEnd.Invoke();
        // Listeners are cleared after firing, so a caller must register again before each
        // startTimer.
        _onCountDownEnd.RemoveAllListeners();
    }
}
