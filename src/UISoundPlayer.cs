/*
 * Plays interface sounds when UI event system move, submit and cancel events reach this object,
 * each at the object's position. The static properties hold the sound event paths, which other
 * scripts such as the main menu also pass to the audio manager.
 */
using UnityEngine;

using UnityEngine.EventSystems;

/// <summary>
/// Component that can be attached to buttons to make them play sounds when the buttons are used
/// </summary>
public class UISoundPlayer : MonoBehaviour, IMoveHandler,ISubmitHandler, ICancelHandler
{
    /// <summary>
    /// Each flag switches off only its own sound, so a button can, for instance, stay silent on
    /// move but still sound on submit.
    /// </summary>
    public bool playMoveSound = true;
    public bool playSubmitSound = true;
    public bool playCancelSound = true;

    public static string navigationSound
    {
        get
        {
            return "event:/Sound/InterfaceSounds/InterfaceBrowse";
        }
    }

    public static string submitSound
    {
        get
        {
            return "event:/Sound/InterfaceSounds/InterfaceSelect";
        }
    }

    public static string backSound
    {
        get 
        {
            return "event:/Sound/InterfaceSounds/InterfaceBack";
        }
    }

    public static string deniedSound
    {
        get
        {
            return "event:/Sound/InterfaceSounds/InterfaceDecline";
        }
    }

    public static string startGameSound
    {
        get
        {
            return "event:/Sound/InterfaceSounds/InterfaceStartGame";
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnMove(AxisEventData eventData)
    {
        if (playMoveSound)
        {
            AudioManager.instance.playSound(navigationSound, transform.position);
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (playSubmitSound)
        {
            AudioManager.instance.playSound(submitSound, transform.position);
        }
    }

    public void OnCancel(BaseEventData eventData)
    {

        if (playCancelSound)
        {
            AudioManager.instance.playSound(backSound, transform.position);
        }

    }
}
