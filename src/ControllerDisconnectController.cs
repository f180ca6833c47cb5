/*
 * Pauses the game with a dialog when a player's controller disconnects. Start subscribes to one
 * input per player slot, with indices starting at 1, then hides the object. A disconnect
 * reactivates it, sets timeScale to 0 and shows the dialog; OnPromptReturn restores timeScale to
 * 1.
 */
using UnityEngine;
using MyInput;
using MyUI;

public class ControllerDisconnectController : MonoBehaviour {
    [SerializeField]
    DialogClass _dialog;
    InputClass[] inputInstances;
	// Use this for initialization
	void Start () {
        inputInstances = new InputClass[GlobalVariables.instance.maxPlayerCount];
	    for (int i = 0; i < inputInstances.Length; ++i) {
            inputInstances[i] = InputClass.GetInputInstance(i + 1);//input index starts at 1
            inputInstances[i].OnControllerDisconnect.AddListener(OnControllerDisconnect);
        }
        gameObject.SetActive(false);
	}

    void OnControllerDisconnect (InputClass input_) {
        gameObject.SetActive(true);
        // If a parent is inactive, activating this object does not make it live in the hierarchy,
        // so no pause or dialog follows.
        if (!gameObject.activeInHierarchy) {
            return;
        }
        // pause
        Time.timeScale = 0;
        print ("controller " + input_.controllerIndex + " disconnected!");
        _dialog.set(OnPromptReturn, "Controller " + input_.controllerIndex + " disconnected", "OK");
        _dialog.Enter(inputInstances);
    }

    // The input instances outlive this object, so its listeners go with it.
    void OnDestroy () {
        if (inputInstances != null) {
            foreach (InputClass input in inputInstances) {
                input.OnControllerDisconnect.RemoveListener(OnControllerDisconnect);
            }
        }
    }

    void OnPromptReturn (bool value_) {
        // unpause
        Time.timeScale = 1;
    }
}
