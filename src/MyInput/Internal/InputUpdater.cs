using UnityEngine;

namespace MyInput.Internal {
    /// <summary>
    /// Ticks every InputClass once per rendered frame. Made by InputClass on first use and kept
    /// across scene loads.
    /// </summary>
    public class InputUpdater : MonoBehaviour {
        void Update () {
            InputClass.updateAll();
        }
        // The connection state is latched after the frame's reads.
        void LateUpdate () {
            InputClass.lateUpdateAll();
        }
    }
}
